using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SolteDor;
/// <summary>
/// 機能情報
/// </summary>
public class FunctionDao
{
    /// <summary> m_function_l_id（アルバム） </summary>
    public const int FUNCTION_L_ALBUM = 1;
    /// <summary> m_function_l_id（きせかえ） </summary>
    public const int FUNCTION_L_SKIN = 2;
    /// <summary> m_function_l_id（プレゼント） </summary>
    public const int FUNCTION_L_GIFT = 3;
    /// <summary> m_function_l_id（レビュー） </summary>
    public const int FUNCTION_L_REVIEW = 4;
    /// <summary> m_function_l_id（クーポン） </summary>
    public const int FUNCTION_L_COUPON = 5;
    /// <summary> m_function_l_id（title_genreタグ） </summary>
    public const int FUNCTION_L_TITLE_GENRE = 6;
    /// <summary> m_function_l_id（たまごのたまちゃん） </summary>
    public const int FUNCTION_L_TAMA = 7;
    /// <summary> m_function_l_id（報酬） </summary>
    public const int FUNCTION_L_REWARD = 8;
    /// <summary>m_function_l_id（月額課金機能に変更） </summary>
    public const int FUNCTION_L_NEW_SUBSCRIPTION = 10;
    /// <summary> m_function_l_id（言語選択） </summary>
    public const int FUNCTION_L_LANGUAGE = 11;
    /// <summary> m_function_l_id（AppleSignIn） </summary>
    public const int FUNCTION_L_APPLE_SIGN_IN = 12;
    /// <summary> m_function_l_id（初心者読み） </summary>
    public const int FUNCTION_L_BEGINNER_READING = 13;
    /// <summary> m_function_l_id（アプリレビュー導線） </summary>
    public const int FUNCTION_L_STORE_REVIEW = 14;
    /// <summary> m_function_l_id（週間・難易度別、いいかんじ、全部表示） </summary>
    public const int FUNCTION_L_BEGINNER_IMPROVEMENT = 15;
    /// <summary> m_function_s_id（ストーリー無料再生） </summary>
    public const int FUNCTION_L_REWARD_S_STORY = 1;
    /// <summary> m_function_s_id（ルーレット無料再生） </summary>
    public const int FUNCTION_L_REWARD_S_ROULETTE = 2;
    /// <summary> m_function_s_id（キャンデー無料再生） </summary>
    public const int FUNCTION_L_REWARD_S_CANDY = 3;
    /// <summary> m_function_s_id（ストアレビュー遷移　読了時のみ） </summary>
    public const int FUNCTION_L_STORE_REVIEW_S_FINISH_READ = 4;
    /// <summary> m_function_s_id（初心者改修_チュートリアルパネル） </summary>
    public const int FUNCTION_L_BEGINNER_IMPROVEMENT_S_TUTORIAL_PANEL = 5;
    /// <summary> m_function_s_id（初心者改修_チャレンジ終了ポップアップ） </summary>
    public const int FUNCTION_L_BEGINNER_IMPROVEMENT_S_CHALLENGE_CLEAR_POPUP = 6;
    /// <summary> m_function_s_id（初心者改修_エピソード1終了ポップアップ） </summary>
    public const int FUNCTION_L_BEGINNER_IMPROVEMENT_S_EPI1_CLEAR_POPUP = 7;
    /// <summary> m_function_s_id（初心者改修_初心者セットポップアップ） </summary>
    public const int FUNCTION_L_BEGINNER_IMPROVEMENT_S_BEGINNER_SET_POPUP = 8;
    /// <summary> m_function_s_id（初心者改修_デイリー無料アイコンガイド表示） </summary>
    public const int FUNCTION_L_BEGINNER_IMPROVEMENT_S_DAILY_FREE_ICON_TUTORIAL = 9;
    /// <summary> m_function_s_id（初心者改修_通知許可確認ポップアップ） </summary>
    public const int FUNCTION_L_BEGINNER_IMPROVEMENT_S_NOTIFICATION_PERMIT_POPUP = 10;

    /// <summary>
    /// Created on the first Singleton() call; every caller then shares this one instance and its
    /// two lists.
    /// </summary>
    private static FunctionDao _Instance = null;

    /// <summary>
    /// singletonクラスのため、Singletonメソッドでインスタンスを取得
    /// </summary>
    public static FunctionDao Singleton()
    {
        if (_Instance == null)
        {
            _Instance = new FunctionDao();
        }
        return _Instance;
    }

    /// <summary>
    /// These lists are public and reassignable. The Set methods replace the whole list rather than
    /// editing it, so a reference a caller already holds keeps the old contents.
    /// </summary>
    public List<MFunctionLDto> functionLDtoList = new List<MFunctionLDto>();
    public List<MFunctionSDto> functionSDtoList = new List<MFunctionSDto>();

    /// <summary>
    /// 機能(大)情報更新
    /// </summary>
    /// <param name="dataList"></param>
    public void SetFunctionLData(IList dataList)
    {
        // Guards against a caller having assigned null to the public field.
        if (functionLDtoList == null)
        {
            functionLDtoList = new List<MFunctionLDto>();
        }

        // Payload entries are built first so the cached entries can be checked against them before
        // merging.
        List<MFunctionLDto> apiData = new List<MFunctionLDto>();
        List<MFunctionLDto> fuctuionList = new List<MFunctionLDto>();
        foreach (IDictionary<string, object> data in dataList)
        {
            apiData.Add(new MFunctionLDto(data));
        }

        // Cached entries whose id does not appear in the payload are kept, so a partial response
        // only overwrites the ids it mentions. Example: cached ids {1, 2} and payload {2, 3} give
        // {1, 2 from the payload, 3}.
        foreach (MFunctionLDto dto in functionLDtoList)
        {
            bool flg = false;
            foreach (MFunctionLDto apiDto in apiData)
            {
                if (dto.FunctionLId == apiDto.FunctionLId)
                {
                    flg = true;
                    break;
                }
            }
            if (!flg)
            {
                fuctuionList.Add(dto);
            }
        }

        // Payload entries go after the kept ones. If the payload repeats an id, both copies stay
        // and GetFunctionLDto returns the first.
        foreach (MFunctionLDto dto in apiData)
        {
            fuctuionList.Add(dto);
        }

        functionLDtoList = fuctuionList;
    }

    /// <summary>
    /// 機能(小)情報更新
    /// </summary>
    /// <param name="dataList"></param>
    public void SetFunctionSData(IList dataList)
    {
        // Same null guard as for the L list.
        if (functionSDtoList == null)
        {
            functionSDtoList = new List<MFunctionSDto>();
        }

        List<MFunctionSDto> apiData = new List<MFunctionSDto>();
        List<MFunctionSDto> fuctuionList = new List<MFunctionSDto>();
        foreach (IDictionary<string, object> data in dataList)
        {
            apiData.Add(new MFunctionSDto(data));
        }

        // Same merge shape as SetFunctionLData: cached entries matched by an incoming entry are
        // dropped, and the rest stay ahead of the payload.
        foreach (MFunctionSDto dto in functionSDtoList)
        {
            bool flg = false;
            foreach (MFunctionSDto apiDto in apiData)
            {
                if (dto.FunctionLId == apiDto.FunctionLId)
                {
                    flg = true;
                    break;
                }
            }
            if (!flg)
            {
                fuctuionList.Add(dto);
            }
        }

        foreach (MFunctionSDto dto in apiData)
        {
            fuctuionList.Add(dto);
        }

        functionSDtoList = fuctuionList;
    }

    /// <summary>
    /// 機能(大)情報取得
    /// </summary>
    /// <param name="functionLId"> 取得したい functionLId</param>
    /// <returns></returns>
    public bool GetFunctionLDto(int functionLId)
    {
        // Linear scan; the first entry with the id wins.
        foreach (MFunctionLDto dto in functionLDtoList)
        {
            if (dto.FunctionLId == functionLId)
            {
                return dto.EnableFlag;
            }
        }
        // An id never received reads as disabled, so every feature is off until data with an
        // enabled entry for it has been set.
        return false;
    }
        
    /// <summary>
    /// 機能(小)情報取得
    /// </summary>
    /// <param name="functionSId"> 取得したい functionSId</param>
    /// <returns></returns>
    public bool GetFunctionSDto(int functionSId)
    {
        // Looks only at FunctionSId. S ids that equal L ids (for example 1) do not clash because
        // the two lists are separate.
        foreach (MFunctionSDto dto in functionSDtoList)
        {
            if (dto.FunctionSId == functionSId)
            {
                return dto.EnableFlag;
            }
        }
        // Unknown sub-feature ids also read as disabled.
        return false;
    }
    
    /// <summary>アルバム機能　有効</summary>
    public bool isEnableAlbum()
    {
        // Each isEnable* wrapper is a plain lookup. A false result can mean the server disabled
        // the feature or that nothing has been loaded yet.
        return GetFunctionLDto(FUNCTION_L_ALBUM);
    }

    /// <summary>
    /// きせかえ機能　有効
    /// </summary>
    /// <returns></returns>
    public bool isEnableSkin()
    {
        return GetFunctionLDto(FUNCTION_L_SKIN);
    }

    /// <summary>
    /// 言語選択機能　有効
    /// </summary>
    /// <returns></returns>
    public bool isEnableLanguage()
    {
        return GetFunctionLDto(FUNCTION_L_LANGUAGE);
    }

    /// <summary>
    /// プレゼント機能　有効
    /// </summary>
    /// <returns></returns>
    public bool isEnableGift()
    {
        return GetFunctionLDto(FUNCTION_L_GIFT);
    }

    /// <summary>
    /// レビュー機能　有効
    /// </summary>
    /// <returns></returns>
    public bool isEnableReview()
    {
        return GetFunctionLDto(FUNCTION_L_REVIEW);
    }
    /// <summary>
    /// Titleのgenreタグ機能　有効
    /// </summary>
    /// <returns></returns>
    public bool isEnableTitleGenre()
    {
        return GetFunctionLDto(FUNCTION_L_TITLE_GENRE);
    }

    /// <summary>
    /// たまごのたまちゃん　有効
    /// </summary>
    /// <returns></returns>
    public bool isEnableTama()
    {
        return GetFunctionLDto(FUNCTION_L_TAMA);
    }

    /// <summary>
    /// 報酬機能　有効
    /// </summary>
    /// <returns></returns>
    public bool isEnableReward()
    {
        return GetFunctionLDto(FUNCTION_L_REWARD);
    }

    /// <summary>
    /// クーポン機能　有効
    /// </summary>
    /// <returns></returns>
    public bool isEnableCoupon()
    {
        return GetFunctionLDto(FUNCTION_L_COUPON);
    }

    /// <summary>
    /// AppleSignIN機能　有効
    /// </summary>
    /// <returns></returns>
    public bool isEnableAppleSignIn()    {
        return GetFunctionLDto(FUNCTION_L_APPLE_SIGN_IN);
    }

    /// <summary>
    /// 初心者読み機能　有効
    /// </summary>
    /// <returns></returns>
    public bool isEnableBeginnerReading()
    {
        return GetFunctionLDto(FUNCTION_L_BEGINNER_READING);
    }

    /// <summary>
    /// 月額課金機能　有効
    /// </summary>
    /// <returns></returns>
    public bool isEnableNewSubscription()
    {
        return GetFunctionLDto(FUNCTION_L_NEW_SUBSCRIPTION);
    }

    /// <summary>
    /// アプリストア評価導線　有効
    /// </summary>
    /// <returns></returns>
    public bool isEnableStoreReview()
    {
        return GetFunctionLDto(FUNCTION_L_STORE_REVIEW);
    }

    /// <summary>
    /// 週間・難易度別、いいかんじ、全部表示　有効
    /// </summary>
    /// <returns></returns>
    public bool isEnableBeginnerImprovement()
    {
        return GetFunctionLDto(FUNCTION_L_BEGINNER_IMPROVEMENT);
    }

    /// <summary>
    /// ストーリー無料再生機能　有効
    /// </summary>
    /// <returns></returns>
    public bool isEnableRewardStory()
    {
        // The *_S_* constants are m_function_s_id values, so they go through GetFunctionSDto, not
        // GetFunctionLDto.
        return GetFunctionSDto(FUNCTION_L_REWARD_S_STORY);
    }

    /// <summary>
    /// ルーレット無料再生機能　有効
    /// </summary>
    /// <returns></returns>
    public bool isEnableRewardRoulette() {
        return GetFunctionSDto(FUNCTION_L_REWARD_S_ROULETTE);
    }

    /// <summary>
    /// キャンデー無料再生機能　有効
    /// </summary>
    /// <returns></returns>
    public bool isEnableRewardCandy()
    {
        return GetFunctionSDto(FUNCTION_L_REWARD_S_CANDY);
    }

    /// <summary>
    /// ストアレビュー遷移機能（読了時）　有効
    /// </summary>
    /// <returns></returns>
    public bool isEnableStoreReviewFinishRead()
    {
        return GetFunctionSDto(FUNCTION_L_STORE_REVIEW_S_FINISH_READ);
    }

    /// <summary>
    /// 初心者改修_チュートリアルパネル　有効
    /// </summary>
    /// <returns></returns>
    public bool isEnableBeginnerImprovementTutorialPanel()
    {
        // Only the sub-feature entry is read; whether FUNCTION_L_BEGINNER_IMPROVEMENT is enabled
        // is not checked here.
        return GetFunctionSDto(FUNCTION_L_BEGINNER_IMPROVEMENT_S_TUTORIAL_PANEL);
    }

    /// <summary>
    /// 初心者改修_チャレンジ終了ポップアップ　有効
    /// </summary>
    /// <returns></returns>
    public bool isEnableBeginnerImprovementChallengeClear()
    {
        return GetFunctionSDto(FUNCTION_L_BEGINNER_IMPROVEMENT_S_CHALLENGE_CLEAR_POPUP);
    }

    /// <summary>
    /// 初心者改修_エピソード1終了ポップアップ　有効
    /// </summary>
    /// <returns></returns>
    public bool isEnableBeginnerImprovementEpsode1Clear()
    {
        return GetFunctionSDto(FUNCTION_L_BEGINNER_IMPROVEMENT_S_EPI1_CLEAR_POPUP);
    }

    /// <summary>
    /// 初心者改修_初心者セットポップアップ　有効
    /// </summary>
    /// <returns></returns>
    public bool isEnableBeginnerImprovementBeginnerSetPop()
    {
        return GetFunctionSDto(FUNCTION_L_BEGINNER_IMPROVEMENT_S_BEGINNER_SET_POPUP);
    }

    /// <summary>
    /// 初心者改修_デイリー無料アイコンガイド表示　有効
    /// </summary>
    public bool isEnableBeginnerImprovementDailyFreeIcon()
    {
        return GetFunctionSDto(FUNCTION_L_BEGINNER_IMPROVEMENT_S_DAILY_FREE_ICON_TUTORIAL);
    }

    /// <summary>
    /// 初心者改修_通知許可確認ポップアップ　有効
    /// </summary>
    /// <returns></returns>
    public bool isEnableBeginnerImprovementNotificationPermit()
    {
        return GetFunctionSDto(FUNCTION_L_BEGINNER_IMPROVEMENT_S_NOTIFICATION_PERMIT_POPUP);
    }
}
