/*
 * Static client for the game's web services. Init asks the master service which service base and
 * location-lookup address to use, and every later request is built from that base plus the
 * deviceid, fbid and lang held in static fields. PostService sends form posts, GetServiceUrl
 * builds query strings, and GetContentUrl prefixes asset paths for avatars, puzzles, matches and
 * pictures. SetId should run before any request so the ids are filled in. The file also checks
 * translation replies, caching each word's verdict, and holds the serializable shapes that
 * JsonUtility fills from service responses.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Sockets;
using UnityEngine;
using UnityEngine.UI;
using Facebook.Unity;

public class ClientUser
{
	static public string serviceUrl = "http://services.wordgame.example/services/WordGame";
	static public string serviceIp2Location = "http://api.ipstack.com/{0}?access_key=YOUR_IPSTACK_ACCESS_KEY&format=1";
	static public string translateUrl = "https://translate.googleapis.com/translate_a/single?client=gtx&sl=en&tl=vi&dt=t&q={WORD}";
	static public string masterServiceUrl = "http://services.wordgame.example/services/WordGame";
	static public string contentUrl       = "http://services.wordgame.example/services/Content/";
	static public string deviceid = string.Empty;
	static public string fbid     = string.Empty;
	static public string lang     = "en";
	static public UserLocation location;
	/// <summary>
	/// Fixed once, when the class is first used, so a session that runs past midnight keeps sending
	/// the earlier day.
	/// </summary>
	static public readonly string date = System.DateTime.Now.ToString ("yyyy-MM-dd");
	static public User user;
	static public bool hasChallenge = false;
	static public List<User> frequest = new List<User>();
	static bool isInited = false;
	static public bool IsInited { get { return isInited; } }
	/// <summary>
	/// Succeeds at most once. On failure the master address becomes the service base and isInited
	/// stays false, so the next caller that checks IsInited runs it again.
	/// </summary>
	static public IEnumerator Init()
	{
		if (!isInited) {
			Dictionary<string, string> pars = new Dictionary<string, string>();
			pars.Add ("test", "1");
			WWW serviceWWW = new WWW (GetServiceUrl (masterServiceUrl, "GetService", pars));
			yield return serviceWWW;
			if (serviceWWW.error == null || serviceWWW.error.Length == 0) {
				// The reply is text, possibly wrapped in quotes, with one address per line. The
				// first line replaces serviceUrl, and an optional second line replaces
				// serviceIp2Location.
				string[] services = serviceWWW.text.TrimEnd ('\"').TrimStart ('\"').Split ("\r\n".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
				serviceUrl = services [0];
				if (services.Length > 1) {
					serviceIp2Location = services [1];
				}
				isInited = true;
			} else {
				serviceUrl = masterServiceUrl; 
			}
		}
	}
	static public IEnumerator LoadBonusLevel (bool newDay)
	{
		// Cleared first so callers see null when the request fails, the body has no '{' or parsing
		// throws. The exception is swallowed.
		GameState.bonusPack = null;
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add ("newday", newDay ? "1": "0");
		WWW www = PostService("GetBonusPack", dic);
		yield return www;
		try {
			if (www.error == null || www.error.Length == 0) {
				if (www.text.IndexOf ("{") >= 0) {
					GameState.bonusPack = JsonUtility.FromJson<BonusPack> (www.text);
				}
			}
		} catch {
		}
	}
	
	public static WWW GetAvatar (int id, Image img, bool isLarge = false)
	{
		// id % 365 folds any id onto the avatar range, e.g. id 400 gives "avatars/35_small.jpg",
		// or "avatars/35.jpg" when isLarge.
		return new WWW (GetContentUrl ("avatars/" + (id % 365).ToString () + (isLarge ? string.Empty : "_small") + ".jpg"));
	}
	
	public static WWW GetPuzzleContent (string packid, string word)
	{
		return new WWW (GetContentUrl ("puzzles/pack" + packid + "/" + word + ".png"));
	}
	
	public static WWW GetMatchContent (string imageUrl)
	{
		return new WWW (GetContentUrl ("matches/" + imageUrl));
	}
	
	public static WWW GetCompoundContent (string imageUrl)
	{
		return new WWW (GetContentUrl ("compounds/" + imageUrl));
	}
	
	public static WWW GetWordPictureContent (string imageUrl)
	{
		return new WWW (GetContentUrl ("wordpics/" + imageUrl));
	}

	public static string GetDeviceId ()
	{
		return deviceid;
	}
	
	public static void SetId (string sfbid)
	{
		// deviceid is always reset from the device identifier, while sfbid may be empty for
		// players not logged in to Facebook.
		ClientUser.deviceid = SystemInfo.deviceUniqueIdentifier;
		ClientUser.fbid = sfbid;
	}

	private static string GetServiceUrl (string serviceBase, string serviceName, Dictionary<string, string> values)
	{
		// Extra values are appended as given, unescaped, in the dictionary's enumeration order.
		string url = serviceBase + "/" + serviceName + "?id=" + deviceid + "&fbid=" + fbid + "&lang=" + lang;
		if (values != null) {
			foreach (string key in values.Keys) {
				url += "&" + key + "=" + values [key];
			}
		}
		return url;
	}
	
	public static string GetContentUrl (string url)
	{
		return contentUrl + url;
	}
	
	public static string GetServiceUrl (string serviceName, Dictionary<string, string> values)
	{
		return GetServiceUrl (serviceUrl, serviceName, values);
	}

	public static WWW PostService (string serviceName, Dictionary<string, string> values = null)
	{
		// Unlike GetServiceUrl, lang is not sent. id and fbid always come first, before the
		// caller's fields.
		WWWForm url = new WWWForm ();
		url.AddField ("id", deviceid);
		url.AddField ("fbid", fbid);
		if (values != null) {
			foreach (string key in values.Keys) {
				url.AddField (key, values [key]);
			}
		}
		return new WWW (serviceUrl + "/" + serviceName, url);
	}
	
	public static WWW UpdateRuby (int ruby)
	{
		Dictionary<string, string> pars = new Dictionary<string, string>();
		pars.Add ("ruby", ruby.ToString());
		return PostService("UpdateRuby", pars);
	}
	
	public static WWW GetTranslateService (string word)
	{
		// The word is lowercased and substituted for the {WORD} placeholder.
		return new WWW (translateUrl.Replace ("{WORD}", word.ToLower ()));
	}

	/// <summary>
	/// Per-session caches, filled only by IsValidTranslate and read by IsNotValid and IsValid.
	/// </summary>
	static List<string> lsNotValid = new List<string>();
	static List<string> lsValid = new List<string>();
	
	/// <summary>
	/// Expects the reply to start with "[[[". The text up to the first ']' is split on commas, and
	/// the word counts as valid when there are more than two parts and the first two differ. For
	/// example, '[[["A","B",null' gives parts "A" and "B", so it is valid. Identical parts mean the
	/// text came back unchanged. Each verdict is added once to its list, and a word can end up in
	/// both lists if later checks disagree.
	/// </summary>
	public static bool IsValidTranslate (string text, string word)
	{
		if (text == null || text.Length == 0) {
			return false;
		}
		int i = text.Trim ().IndexOf ("[[[");
		if (i == 0) {
			i = text.IndexOf ("]");
			text = text.Substring (3, i - 3);
			string[] s = text.Split (new char[] { ',' });
			if (s.Length > 2 && s[1] != s[0]) {
				if (!lsValid.Contains (word)) {
					lsValid.Add (word);
				}
				return true;
			}
		}
		if (!lsNotValid.Contains (word)) {
			lsNotValid.Add (word);
		}
		return false;
	}
	
	public static bool IsNotValid (string word)
	{
		return lsNotValid.Contains (word);
	}
	
	public static bool IsValid (string word)
	{
		return lsValid.Contains (word);
	}
	
	public static IEnumerator AddWord (string word, int type, int target)
	{	
		Dictionary<string, string> pars = new Dictionary<string, string>();
		pars.Add ("word", word);
		pars.Add ("type", type.ToString());
		pars.Add ("target", target.ToString());
		WWW www = PostService("AddWord", pars);
		yield return www;
	}
}

[System.Serializable]
public class OnlineLevel 
{
	public int OnlineLevelId;
	public string Words;
	public string Word;
	public string Lang;
	public int WordCount;
	public float Time;
	public bool Validated;
	public float MaxTime;
	public float MinTime;
	public float[] Ratio;
}
[System.Serializable]
public class BonusLevel 
{ 
	public float time; 
	public string[] words; 
	public string[] images;
	public int ruby;
	public int id;
}

[System.Serializable]
public class BonusPack
{
	public BonusType type;
	public List<BonusLevel> levels = new List<BonusLevel> ();
}

[System.Serializable]
public class WordPicPack : BonusPack
{
	public int packid;
	public string sentence;
}
