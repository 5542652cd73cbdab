/*
 * Shows one speech-bubble chat line: a speaker name, text or a stamp image, and a speaker icon,
 * all loaded from files under the current title's download folder. Set fills the widgets and
 * either sizes the bubble around the text or swaps the bubble for a stamp. When the line is
 * flipped to the other side, Set then calls Switch, which mirrors the tail, the icon and the stamp
 * and recolours the bubble. Awake must have run before Switch, because Switch reads the Transforms
 * it caches. _Height reports how much vertical space the finished line needs, and OnTap passes
 * taps on to ChatController.
 */
using UnityEngine;

public class ChatFukidashi : MonoBehaviour
{
    public string _name;
    public string _txt;

    #region SerializeField
    [SerializeField]
    UILabel _label_Name;
    [SerializeField]
    UILabel _label_text;
    [SerializeField]
    UILabel _label_IconName;
    [SerializeField]
    UIWidget _fukidashiRoot;
    [SerializeField]
    UIWidget _fukidashiSprite;
    [SerializeField]
    UIWidget _rect;
    [SerializeField]
    UITexture _Icon;
    [SerializeField]
    GameObject _IconBase;
    [SerializeField]
    UIWidget _Shippo;
    [SerializeField]
    UITexture _Stamp;
    [SerializeField]
    GameObject _StampBase;

    /// <summary>
    /// Set applies _defaultColor to the bubble and tail of text lines, and Switch later overwrites
    /// both with _mineColor, so a flipped bubble always ends up in _mineColor.
    /// </summary>
    [SerializeField]
    Color _defaultColor;
    [SerializeField]
    Color _mineColor;
    #endregion

    /// <summary>
    /// Awake fills these with the Transform components themselves, and Switch reads position and
    /// rotation through them when it mirrors a part.
    /// </summary>
    private Transform _default_shippo_trans;
    private Transform _default_fukidashi_root_trans;
    private Transform _default_icon_trans;
    private Transform _default_stamp_trans;

    public float _Height
    {
        get
        {
            // The tallest active part decides the height. For example, a bubble sprite of 120 with
            // a name label of 30 against a rect of 100 gives 150 > 100, so the result is 170. A
            // stamp is only considered when the bubble check fails, and the rect height is the
            // fallback.
            if (_fukidashiSprite.height + _label_Name.height > _rect.height
               && _fukidashiRoot.gameObject.activeSelf)
            {
                return _fukidashiSprite.height + 50;
            }
            if (_Stamp.height > _rect.height
               && _StampBase.activeSelf)
            {
                return _Stamp.height + 50;
            }
            return _rect.height;
        }
    }

    /// <summary>
    /// Switch dereferences these fields, so Awake has to run before Switch is first called.
    /// </summary>
    void Awake()
    {
        _default_shippo_trans = _Shippo.transform;
        _default_fukidashi_root_trans = _fukidashiRoot.transform;
        _default_icon_trans = _Icon.transform;
        _default_stamp_trans = _StampBase.transform;
    }

    /// <summary>
    /// セット
    /// </summary>
    /// <param name="name">名前</param>
    /// <param name="text">セリフ</param>
    /// <param name="icon">画像</param>
    /// <param name="isSwitch">反転フラグ</param>
    public void Set(string name, string text, string icon, string stamp, bool isSwitch)
    {
        // Base folder for every file this line loads: the configured download root, then the title
        // id from SessionData, then "/". With title id 12, the icon "a.png" resolves to root +
        // "12/a.png".
        var str_title_id = SolteDor.VCAppConfig.SOLTEDOR_DOWNLOAD_API_DLC_SAVE_ROOT + SessionData.Get<int>(SessionDataKey.TITLE_ID) + "/";
        _label_Name.text = name;
        // The text is shown only after passing through ChatController.RemoveKakko. The name is
        // shown unchanged.
        _label_text.text = ChatController.RemoveKakko(text);
        // A line that is not flipped loads its icon here. A flipped line loads it in Switch
        // instead, and that path has no fallback to _IconBase.
        if (!isSwitch)
        {
            var str_icon = str_title_id + icon;
            _Icon.mainTexture = FileUtility.Texture2DFromFile(str_icon);
            // If the icon file can't be loaded, _IconBase is turned on in its place.
            if (_Icon.mainTexture == null)
            {
                _IconBase.SetActive(true);
            }
        }

        // A non-empty stamp turns the line into a stamp line: the bubble and tail are hidden
        // whether or not the stamp file loads. If the stamp file is missing, the stamp is hidden
        // as well and only the name and icon remain.
        if (!string.IsNullOrEmpty(stamp))
        {
            _fukidashiRoot.gameObject.SetActive(false);
            _Shippo.gameObject.SetActive(false);
            var str_stamp = str_title_id + stamp;
            _Stamp.mainTexture = FileUtility.Texture2DFromFile(str_stamp);
            if (_Stamp.mainTexture == null)
            {
                _StampBase.SetActive(false);
            }
        }
        else
        {
            _StampBase.SetActive(false);
            // For a flipped text line, the sprite and the label are pivoted top-right before
            // sizing, so the bubble grows from the right-hand edge.
            if (isSwitch)
            {
                _fukidashiSprite.pivot = UIWidget.Pivot.TopRight;
                _label_text.pivot = UIWidget.Pivot.TopRight;
            }
            // The bubble gets 30 units of padding around the label in each direction. A 200×40
            // label gives a 230×70 bubble.
            _fukidashiSprite.SetRect(0, 0, _label_text.width + 30, _label_text.height + 30);
            _fukidashiSprite.transform.localPosition = Vector3.zero;
            _fukidashiSprite.color = _defaultColor;
            _Shippo.color = _defaultColor;
        }

        // Switch runs last so that its colours and positions replace the ones set above.
        if (isSwitch)
        {
            Switch(icon);
        }

        print("Set " + gameObject.name + " : " + _fukidashiSprite.height);
    }

    /// <summary>
    /// 反転
    /// </summary>
    public void Switch(string icon)
    {
        // Builds the same title-folder path as Set and reloads the icon. The texture is assigned
        // even if the load fails.
        var str_icon = SolteDor.VCAppConfig.SOLTEDOR_DOWNLOAD_API_DLC_SAVE_ROOT +
                            SessionData.Get<int>(SessionDataKey.TITLE_ID) + "/" +
                            icon;
        _Icon.mainTexture = FileUtility.Texture2DFromFile(str_icon);

        // Only text lines keep their bubble and tail active, so stamp lines skip this mirroring
        // block.
        if (_fukidashiRoot.gameObject.activeSelf == true &&
            _Shippo.gameObject.activeSelf == true)
        {
            // 吹き出し
            Vector3 default_shippo_local_position = _default_shippo_trans.localPosition;
            Vector3 default_shippo_rotation = _default_shippo_trans.localRotation.eulerAngles;

            // The tail is mirrored by negating its z rotation and its x position, as read through
            // the cached Transform. y stays the same and z is zeroed.
            _Shippo.transform.localRotation = Quaternion.Euler(0, 0, -1f * default_shippo_rotation.z);
            _Shippo.transform.localPosition = new Vector3(default_shippo_local_position.x * -1f,
                                                          default_shippo_local_position.y,
                                                          0);

            Vector3 default_fukidashi_local_position = _default_fukidashi_root_trans.localPosition;
            // The bubble root, text label and sprite move to fixed positions for the flipped side.
            // The root keeps only its y, and the sprite keeps only its x.
            _fukidashiRoot.transform.localPosition = new Vector3(116,
                                                           default_fukidashi_local_position.y,
                                                           0);

            _label_text.transform.localPosition = new Vector3(-10, 15, 0);
            Vector3 default_fukidashi_local2_position = _fukidashiSprite.transform.localPosition;
            _fukidashiSprite.transform.localPosition = new Vector3(default_fukidashi_local2_position.x,
                                                                   25,
                                                                   0);
        }

        // アイコン
        Vector3 default_icon_local_position = _default_icon_trans.localPosition;
        Vector3 default_icon_rotation = _default_icon_trans.localRotation.eulerAngles;

        // The icon is mirrored the same way as the tail, with x position and z rotation negated.
        _Icon.transform.localRotation = Quaternion.Euler(0, 0, -1f * default_icon_rotation.z);
        _Icon.transform.localPosition = new Vector3(default_icon_local_position.x * -1f,
                                                    default_icon_local_position.y,
                                                    0);

        // スタンプ
        if (_StampBase.activeSelf == true)
        {
            // An active stamp keeps its y and moves to x = 50.
            Vector3 default_stamp_local_position = _default_stamp_trans.localPosition;

            _StampBase.transform.localPosition = new Vector3(50,
                                                             default_stamp_local_position.y,
                                                             0);
        }

        // The name is right-pivoted so it lines up with the flipped side.
        _label_Name.pivot = UIWidget.Pivot.Right;
        _Shippo.color = _mineColor;
        _fukidashiSprite.color = _mineColor;
    }

    public void OnTap()
    {
        // A tap on the bubble counts as a tap anywhere in the chat.
        ChatController.Singleton().OnTapAnyWhere();
    }
}
