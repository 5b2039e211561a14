/*
 * Holds a notice's reopen rule and round-trips it through a '^'-separated string: CreateString
 * joins the four fields in order and the string constructor splits them back.
 */
using UnityEngine;
using System;

//공지사항 정보 정리
public class NoticeReopenData
{
	public string id;
	public string version;
	public string type;
	public string time;
	string key = "^";

	public NoticeReopenData(){}
	public NoticeReopenData(string _id, string _version, string _type, string _time)
	{
		id = _id;
		version = _version;
		type = _type;
		time = _time;
	}

	public NoticeReopenData(string data)
	{
		// Needs at least four parts or the indexing throws; parts past the fourth are ignored.
		string[] splitData = data.Split (key.ToCharArray ());
		id = splitData [0];
		version = splitData [1];
		type = splitData [2];
		time = splitData [3];
	}

	public NoticeReopenData(NoticeContent data, double _time)
	{
		id = data.Id.ToString();
		version = data.Version.ToString ();
		// An unmatched ReopenType leaves type null, which CreateString joins as an empty field.
		switch (data.ReopenType) {
		case (int)EnumNoticeReopen.DAY: type = "Day";
			break;
		case (int)EnumNoticeReopen.WEEK: type = "Week";
			break;
		case (int)EnumNoticeReopen.FOREVER: type = "Forever";
			break;
		}
		time = _time.ToString ();
	}

	public string CreateString()
	{
		return 	id + key +
				version + key +
				type + key +
				time;
	}
}
