/*
 * Fetches news for the current language through APIPostman and keeps the latest reply. Callers can
 * use isNewsExpired to decide whether to call getNewsData again.
 */
using System;
using System.Collections;

public class NewsPostman {
	private static NewsPostman mInstance;

	private NewsData _newsData;

	public NewsPostman () {

	}

	public static NewsPostman instance {
		get {
			if (mInstance == null)
				mInstance = new NewsPostman ();
			return mInstance;
		}
	}

	public NewsData newsData {
		get {
			return _newsData;
		}
	}

	/// <summary>
	/// True with no news yet, or once the current time is at or past the news's expired value.
	/// </summary>
	public bool isNewsExpired () {
		if (_newsData == null) {
			return true;
		}
		return Authentication.instance.getNow () >= _newsData.expired;
	}

	/// <summary>
	/// Always sends a request, whatever isNewsExpired reports, and replaces the kept news with the
	/// reply.
	/// </summary>
	public void getNewsData (Action<NewsData> onSuccess, APIPostman.OnFail onFail) {
		Hashtable parameters = new Hashtable ();
		parameters.Add ("string lang", DCLocalization.instance.currentLanguage);

		APIPostman.instance.send<NewsData> ("news/getNews", parameters, 
			response => {
				_newsData = (NewsData)response.result;
				onSuccess (_newsData);
			},
			onFail
		);
	}

	~NewsPostman () {
		_newsData = null;
	}
}
