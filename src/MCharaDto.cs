/*
 * Holds one character row read from the keys cid, tid, name, img, intro_img1, intro_img2 and
 * secret. The image properties are computed on every read by MasterDao.SetPathUrl. It receives the
 * stored file name, the m_chara key with a matching sub key, TitleId and two zero arguments.
 */
using System;
using System.Collections.Generic;

public class MCharaDto
{
    private int charaId;
    private int titleId;
    private string name;
    private string imgUrl;
    private string introductionImgUrl1;
    private string introductionImgUrl2;
    private int secretFlag;

    public int CharaId
    {
        get { return charaId; }
    }

    public int TitleId
    {
        get { return titleId; }
    }

    public string Name
    {
        get { return name; }
    }

    public string ImgUrl
    {
        get { return MasterDao.SetPathUrl(imgUrl, MasterDao.KEY.m_chara, MasterDao.SUB_KEY.chara_image_file_name, titleId, 0, 0); }
    }

    public string IntroductionImgUrl1
    {
        // IntroductionImgUrl1 and IntroductionImgUrl2 share the chara_introduction_image_file_name
        // sub key and differ only in the stored file name.
        get { return MasterDao.SetPathUrl(introductionImgUrl1, MasterDao.KEY.m_chara, MasterDao.SUB_KEY.chara_introduction_image_file_name, titleId, 0, 0); }
    }

    public string IntroductionImgUrl2
    {
        get { return MasterDao.SetPathUrl(introductionImgUrl2, MasterDao.KEY.m_chara, MasterDao.SUB_KEY.chara_introduction_image_file_name, titleId, 0, 0); }
    }

    public int SecretFlag
    {
        get { return secretFlag; }
    }

    public MCharaDto(IDictionary<string, object> data)
    {

        charaId = Convert.ToInt32(data["cid"]);
        titleId = Convert.ToInt32(data["tid"]);
        // The string casts throw InvalidCastException for a non-string value and keep null as
        // null.
        name = (string)data["name"];
        imgUrl = (string)data["img"];
        introductionImgUrl1 = (string)data["intro_img1"];
        introductionImgUrl2 = (string)data["intro_img2"];
        secretFlag = Convert.ToInt32(data["secret"]);
    }
}
