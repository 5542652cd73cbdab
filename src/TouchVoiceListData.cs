/*
 * Holds a download URL and a voice list that are set together by Set and exposed read-only; before
 * Set runs, the URL is empty and the list is null.
 */
using System.Collections.Generic;

public class TouchVoiceListData
{
	private string downloadUrl;
	private IList<TouchVoiceInfoDto> voiceList;

	public string DownloadUrl
	{
		get
		{
			return downloadUrl;
		}
	}

	public IList<TouchVoiceInfoDto> VoiceList
	{
		get
		{
			return voiceList;
		}
	}

	public TouchVoiceListData()
	{
		downloadUrl = "";
		voiceList = null;
	}

	~TouchVoiceListData()
	{
		downloadUrl = "";
		voiceList = null;
	}

	public void Set( string url, IList<TouchVoiceInfoDto> list )
	{
		downloadUrl = url;
		// The incoming list is copied into a new List, so later changes to the caller's list do
		// not show here.
		voiceList = new List<TouchVoiceInfoDto>( list );
	}
}
