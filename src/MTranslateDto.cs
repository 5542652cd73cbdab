/*
 * Immutable translation record read from one dictionary of the translation API response. Every key
 * must be present, because indexing a missing key throws, and numeric values are converted with
 * Convert.ToInt32.
 */
using System;
using System.Collections;
using System.Collections.Generic;


public class MTranslateDto
{
	/// <summary>
	/// マスターデータ翻訳テーブルID
	/// </summary>
	private int translateId;
	/// <summary>
	/// 言語コード
	/// </summary>
	private int languageCode;
	/// <summary>
	/// 翻訳された単語
	/// </summary>
	private string word;
	/// <summary>
	/// 翻訳対象の種別1:タイトル2:世界観ストーリー3:マイルーム上のキャラクターのコメント
	/// </summary>
	private int translationType;
	/// <summary>
	/// 翻訳対象のマスターテーブル参照のプライマリーキー
	/// </summary>
	private int linkPrimaryId;


	public int TranslateId { get { return translateId; } }
	public int LanguageCode { get { return languageCode; } }
	public string Word { get { return word; } }
	public int TranslationType { get { return translationType; } }
	public int LinkPrimaryId { get { return linkPrimaryId; } }


	/// <summary>
	/// LinkPrimaryId is the value that MTranslateDao's lookups compare with a title ID or comment
	/// ID.
	/// </summary>
	public MTranslateDto(IDictionary<string, object> data)
	{
		translateId = Convert.ToInt32(data["m_translate_id"]);
		languageCode = Convert.ToInt32(data["language_code"]);
		word = (string)data["word"];
		translationType = Convert.ToInt32(data["translation_type"]);
		linkPrimaryId = Convert.ToInt32(data["link_primary_id"]);
	}

}
