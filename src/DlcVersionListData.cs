/*
 * Holds static state for DLC version checking: a local version list and a flag. Both are shared by
 * every caller for the life of the process, and Reset empties the list and clears the flag.
 */
using UnityEngine;

using DlcVersionList = SolteDor.VCDownloadUtility.VCDownloadApiHandler.DlcVersionList;
public class DlcVersionListData
{
	private static DlcVersionList localDlcVersionList = new DlcVersionList();
	public static DlcVersionList LocalDlcVersionList
	{
		get { return localDlcVersionList; }
		set { localDlcVersionList = value; }
	}

	//初回起動時ハッシュチェックしているか
	private static bool isFirstHashCheck = false;
	public static bool IsFirstHashCheck
	{get{return isFirstHashCheck;}
		set{isFirstHashCheck = value;}}

	public static void Reset()
	{
		localDlcVersionList.Clear();
		isFirstHashCheck = false;
	}
}
