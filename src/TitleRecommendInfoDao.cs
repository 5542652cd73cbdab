/*
 * Parses a recommendation payload into a prompt message and a list of answer choices. Each choice
 * carries an image name, the next question id and a title. Null input or missing keys leave the
 * fields null, so readers must check QuestionList for null.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class TitleRecommendInfoDao
{
    //お題
    private string displayMessage;
    public string DisplayMessage
    {
        get
        {
            return displayMessage;
        }
    }

    //クリックタグリスト
    private IList<QuestionListDto> mQuestionList;
    public IList<QuestionListDto> QuestionList
    {
        get
        {
            return mQuestionList;
        }
    }

    public TitleRecommendInfoDao(IDictionary<string, object> data)
    {
        if (data != null)
        {
            if (data.ContainsKey("display_message") && data["display_message"] != null)
            {
                displayMessage = System.Convert.ToString(data["display_message"]);
            }

            if (data.ContainsKey("question_list") && data["question_list"] != null)
            {
                // question_list must be a JSON array whose elements are objects. The foreach casts
                // each element, so a non-object element throws InvalidCastException.
                IList QuestionListData = data["question_list"] as IList;
                mQuestionList = new List<QuestionListDto>(QuestionListData.Count);
                foreach (IDictionary<string, object> infoData in QuestionListData)
                {
                    mQuestionList.Add(new QuestionListDto(infoData));
                }
            }
        }
    }

    //クリックタグリスト
    public class QuestionListDto
    {
        private string answerImageName;
        public string AnswerImageName
        {
            get
            {
                return answerImageName;
            }
        }

        private int nextQuestionId;
        public int NextQuestionId
        {
            get
            {
                return nextQuestionId;
            }
        }

        private int titleId;
        public int TitleId
        {
            get
            {
                return titleId;
            }
        }

        private string titleCaption;
        public string TitleCaption
        {
            get
            {
                return titleCaption;
            }
        }

        /// <summary>
        /// All four keys are required, and a missing one throws KeyNotFoundException. For a null
        /// value, Convert.ToString gives an empty string and Convert.ToInt32 gives 0.
        /// </summary>
        public QuestionListDto(IDictionary<string, object> data)
        {
            answerImageName = System.Convert.ToString(data["answer_image_name"]);
            nextQuestionId = System.Convert.ToInt32(data["next_m_title_recommend_question_id"]);
            titleId = System.Convert.ToInt32(data["title_id"]);
            titleCaption = System.Convert.ToString(data["title_caption"]);
        }

    }

}
