/*
 * Creates WebViewObject instances and sets their margins from the screen size. VCSetMargines takes
 * each margin as a fraction of the screen height or of a full-height 9:16 area, while
 * VCSetViewSize sizes a box of the given aspect to the screen and scales a view size given in a
 * 480 by 854 reference layout into it. Both end in WebViewObject.SetMargins with values cut to
 * whole pixels.
 */
using UnityEngine;

namespace SolteDor
{
    /// <summary>
    /// Webビューのユーティリティ
    /// </summary>
    public static class VCWebViewUtility
    {
        //-----------------------------------
        // メンバ関数
        //-----------------------------------
        #region == メンバ関数 ==

        /// <summary>
        /// WebViewObjectの作成
        /// </summary>
        public static WebViewObject CreateObject(System.Action<string> callback = null)
        {
            // The name carries the current game time, so objects made in different frames get
            // different names.
            GameObject go = new GameObject("VCWebViewObject_" + Time.time);
            WebViewObject wvo = go.AddComponent<WebViewObject>();

            // The callback, which may be null, goes straight to Init.
            wvo.Init(callback);

            return wvo;
        }

        /// <summary>
        /// WebViewObjectのマージン設定
        /// </summary>
        [System.Obsolete("マージン設定ではなく、VCSetViewSizeにて表示サイズ設定をお勧めします.")]
        public static void VCSetMargines(this WebViewObject obj,
            int aspectRatio_W = 9,
            int aspectRatio_H = 16,
            float topMargin = 0.122f,
            float bottomMargin = 0.121f,
            float widthMargin = 0.0765f)
        {
            //　マージン入れ代わり
            var screenHeight = Screen.height;
            // Integer division truncates before the multiply: a 1920-pixel height gives 1920 / 16
            // = 120, then 120 * 9 = 1080.
            var areaWidth = Screen.height / aspectRatio_H * aspectRatio_W;
            // areaWidth is the width of a 9:16 area at full screen height; widthMarginSide is half
            // of the horizontal space left over.
            var widthMarginSide = (Screen.width - areaWidth) / 2f;

            // Top and bottom margins are fractions of the screen height.
            var top = screenHeight * topMargin;
            var bottom = screenHeight * bottomMargin;
            // On a 1080 by 1920 screen the area is 1080 wide with no side space, so left = 1080 *
            // 0.0765 = 82.62, and top = 1920 * 0.122 = 234.24.
            var left = areaWidth * widthMargin + widthMarginSide;
            var right = left;

            obj.SetMargins((int)left, (int)top, (int)right, (int)bottom);
        }

        /// <summary>
        /// WebViewサイズ設定
        /// </summary>
        /// <param name="aspectRatio_W">比率 横</param>
        /// <param name="aspectRatio_H">比率 縦</param>
        /// <param name="viewHeight">サイズ指定 高さ</param>
        /// <param name="viewWidth">サイズ指定 横幅</param>
        /// <param name="alignTop">上部
        /// <example>
        /// 上部固定する場合 
        ///     [wvo].VCSetViewSize(height: 634, width: 400, alignTop: 0);
        /// 
        /// 中央に設置する場合 
        ///     [wvo].VCSetViewSize(height: 634, width: 400, alignTop: 108.5f);
        /// 
        /// 下部固定する場合 
        ///     [wvo].VCSetViewSize(height: 634, width: 400, alignTop: 217);
        /// </example>
        /// </param>
        public static void VCSetViewSize(this WebViewObject obj,
            int aspectRatio_W = 9,
            int aspectRatio_H = 16,
            float viewHeight = 634,
            float viewWidth = 400,
            float alignTop = 0)
        {
            float phoneH = Screen.height;
            float phoneW = Screen.width;
            float baseSizeH = aspectRatio_H;
            float baseSizeW = aspectRatio_W;
            float scaleH = 0;
            float scaleW = 0;
            float widthSide = 0;
            float heightSide = 0;

            float widthMagin = 0;
            float heightMagin = 0;
            float wv_width_preRotation = 0;
            float wv_width_pixel = 0;
            float wv_height_pixel = 0;
            float left = 0;
            float top = 0;

            // On a portrait screen scaleH is the screen's width-to-height ratio and scaleW the
            // target's; with 1080 by 1920 and 9:16 both are 0.5625.
            bool isRotation = false;

            // 描画サイズ計算
            if (phoneW < phoneH)
            {
                // 画面回転処理 スマホが縦の場合, 処理を回転状態として実行する
                scaleH = phoneW / phoneH;
                scaleW = baseSizeW / baseSizeH;
                heightSide = phoneH;
                widthSide = phoneW;
                isRotation = true;
            }
            else
            {
                scaleH = phoneH / phoneW;
                scaleW = baseSizeH / baseSizeW;
                heightSide = phoneW;
                widthSide = phoneH;
            }

            /*
                上より横幅優先
                    if = true : 横幅優先
                    if = false: 上優先
            */
            if (isRotation)
            {
                // A screen as narrow as the target or narrower is width-limited: 1080 by 1920
                // gives a box 1080 wide and 1080 / 9 * 16 = 1920 high; a relatively wider screen
                // takes the full height instead.
                if (scaleH <= scaleW)
                {
                    wv_width_preRotation = widthSide / baseSizeW * baseSizeH;
                    wv_height_pixel = wv_width_preRotation;
                    wv_width_pixel = widthSide;
                }
                else
                {
                    wv_width_preRotation = heightSide / baseSizeH * baseSizeW;
                    wv_height_pixel = heightSide;
                    wv_width_pixel = wv_width_preRotation;
                }
            }
            else if (scaleH <= scaleW)
            {
                // On a landscape 1920 by 1080 screen with the defaults this gives a portrait box
                // 1080 high and 1080 / 16 * 9 = 607.5 wide.
                wv_width_preRotation = widthSide / baseSizeH * baseSizeW;
                wv_height_pixel = widthSide;
                wv_width_pixel = wv_width_preRotation;
            }
            else
            {
                wv_width_preRotation = heightSide / baseSizeW * baseSizeH;
                wv_height_pixel = wv_width_preRotation;
                wv_width_pixel = heightSide;
            }

            // ViewSizeはiOSの内部値で指定するためピクセルに変換する
            float viewHeight_ratio_pixel = viewHeight / 854;
            // With the defaults the view is 634 / 854 ≈ 0.742 of the box height and 400 / 480 ≈
            // 0.833 of its width, so a 1080 by 1920 box yields about 1425 by 900 pixels.
            float viewWidth_ratio_pixel = viewWidth / 480;
            float webHeightView_pixel = wv_height_pixel * viewHeight_ratio_pixel;
            float webWidthView_pixel = wv_width_pixel * viewWidth_ratio_pixel;

            // 上下左右余白の計算
            //  縦幅はターゲットの高さにより計算
            //  横幅は、現在の指定ピクセルとディスプレイ横値から求める
            float heightAlign = (phoneH - webHeightView_pixel) / 2;
            // The view is always centred horizontally: (1080 − 900) / 2 = 90 pixels on each side
            // in the example above.
            widthMagin = (phoneW - webWidthView_pixel) / 2;

            // alignTop shifts the view upward by its share of the 854-unit reference height: 0
            // leaves equal top and bottom margins of about 247, while 108.5 gives about 244, so
            // top ≈ 3 and bottom ≈ 491.
            float exAlign = alignTop / 854 * wv_height_pixel;
            heightMagin = heightAlign - exAlign;

            float exBottom = heightAlign + exAlign;

            //移動操作: 上下左右
            left = widthMagin;
            top = heightMagin;
            float right = widthMagin;
            float bottom = exBottom;

            // Top plus bottom stays equal to twice the centred margin, so alignTop moves the view
            // without changing its height.
            obj.SetMargins((int)left, (int)top, (int)right, (int)bottom);
        }
        #endregion

    }
}
