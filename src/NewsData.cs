/*
 * Holds news paragraphs, message and login counts, and poke event lists with date windows, and
 * selects the currently active poke event.
 */
using System;

public class NewsData
{
	public class ParagraphData
	{
		public string title;
		public string description;
		public DateTime eventStartDate;
		public DateTime eventEndDate;
	}

	public class PokeInfoData
	{
		public string eventName;
		public string buttonSprite;
		public int pokeAtlasNumber;
		public DateTime startDate;
		public DateTime endDate;
	}

	public DateTime expired;
	public int newMessages;
	public int loginDates;
	public ParagraphData[] news;
	public PokeInfoData[] poke;
	public PokeInfoData[] indiePoke;

	/// <summary>
	/// Sorts the given array in place by endDate ascending, then returns the first entry where
	/// startDate &lt;= now &lt; endDate, i.e. the active event ending soonest. Null input, empty
	/// input or no active entry gives null.
	/// </summary>
	public NewsData.PokeInfoData getClosestPokeEventFromList (NewsData.PokeInfoData[] list)
	{
		if (list != null && list.Length > 0) {
			Array.Sort(list, delegate(NewsData.PokeInfoData a, NewsData.PokeInfoData b){
				return a.endDate.CompareTo(b.endDate);
			});
			
			DateTime now = Authentication.instance.getNow();
			for(int i = 0; i < list.Length; i++){
				if(list[i].startDate <= now && list[i].endDate > now){
					return list[i];
				}
			}
			return null;
			
		}
		
		return null;
	}

}
