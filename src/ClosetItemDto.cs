/*
 * Holds one closet item record read from a string-keyed dictionary, such as a parsed JSON object,
 * and exposes it through read-only properties. The constructor sets every field once and nothing
 * changes them afterwards. The image path is stored raw and passed to MasterDao.SetPathUrl on each
 * read of ImageFilePath.
 */
using System;
using System.Collections.Generic;

public class ClosetItemDto
{
	int id;
	int type;
	int getItemId;
	int exchangeGetItemId;
	int exchangeFlag;
	string name;
	int point;
	int score;
	string imageFilePath;
	int activeFlag;
	int newFlag;
	int infoFlag;
	int releaseFlag;
	string releaseDate;
	int sortNumber;
	int voicePackFlag;
	int bundleId;

	public int Id { get { return id; } }
	public int Type { get { return type; } }
	public int GetItemId { get { return getItemId; } }
	public int ExchangeGetItemId { get { return exchangeGetItemId; } }
	public int ExchangeFlag { get { return exchangeFlag; } }
	public string Name { get { return name; } }
	public int Point { get { return point; } }
	public int Score { get { return score; } }
	public string ImageFilePath
	{
		get
		{
			// The stored "img" value is passed on every read, so the field itself never changes;
			// it is null when the constructor got a null dictionary.
			return MasterDao.SetPathUrl(imageFilePath, MasterDao.KEY.none, MasterDao.SUB_KEY.none);
		}
	}
	public int ActiveFlag { get { return activeFlag; } }
	public int NewFlag { get { return newFlag; } }
	public int InfoFlag { get { return infoFlag; } }
	public int ReleaseFlag { get { return releaseFlag; } }

	public string ReleaseDate { get { return releaseDate; } }

	public int SortNumber { get { return sortNumber; } }

	public int VoicePackFlag { get { return voicePackFlag; } }

	public int BundleId { get { return bundleId; } }

	public ClosetItemDto(IDictionary<string, object> data)
	{
		// A null dictionary leaves every int at 0 and every string at null instead of throwing.
		if (data == null)
		{
			return;
		}

		// Each key is read with the indexer, so a missing key throws KeyNotFoundException;
		// Convert.ToInt32 turns a null value into 0 and accepts any numeric type, rounding doubles
		// to the nearest integer.
		id = Convert.ToInt32(data["id"]);
		type = Convert.ToInt32(data["type"]);
		getItemId = Convert.ToInt32(data["m_get_item_id"]);
		exchangeGetItemId = Convert.ToInt32(data["m_exchange_get_item_id"]);
		exchangeFlag = Convert.ToInt32(data["exchange_flag"]);
		// A direct cast keeps null as null but throws InvalidCastException when the value is not a
		// string, e.g. a JSON number.
		name = (string)data["name"];
		point = Convert.ToInt32(data["point"]);
		score = Convert.ToInt32(data["score"]);
		imageFilePath = (string)data["img"];
		activeFlag = Convert.ToInt32(data["active_flag"]);
		newFlag = Convert.ToInt32(data["new_flag"]);
		infoFlag = Convert.ToInt32(data["info_flag"]);
		releaseFlag = Convert.ToInt32(data["release_flag"]);
		releaseDate = (string)data["release_date"];
		sortNumber = Convert.ToInt32(data["sort_number"]);
		voicePackFlag = Convert.ToInt32(data["voice_pack_flag"]);
		bundleId = Convert.ToInt32(data["bundle_id"]);
	}
}
