/*
 * Holds one tutorial image URL: MasterDao.SRC_DOMAIN joined to item_file_name, a key that must be
 * present.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SolteDor;

public class TutorialInfoListDto
{

    //チュートリアルイメージ
    public string ImgUrl { get; private set; }

    public TutorialInfoListDto(IDictionary<string, object> data)
    {
        ImgUrl = MasterDao.SRC_DOMAIN + (string)data["item_file_name"];
    }

}
