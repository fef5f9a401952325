/*
 * Derives read-only display state from the search results: empty and has-result flags, share and
 * favourite flags that are always off, and a randomly picked song.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalteTec.Models;

namespace ZalteTec.ViewModels
{
	public partial class SearchViewModel
	{
		public bool IsEmpty
		{
			get
			{
				return this.SongList.Count==0;
			}
		}
		public bool HasResult
		{
			get 
			{ 
				// True only when there are results and the keyword is non-empty, whereas IsEmpty
				// ignores the keyword.
				return this.SongList.Count > 0 && !string.IsNullOrEmpty(this.Keyword); 
			}
		}
		/// <summary>
		/// The search results, under the name the older view code used.
		/// </summary>
		public List<SongInfo> SongList 
		{
			get { return SearchResults; }
		}

		public bool ShowShare { get { return false; } }
		public bool ShowFavourite { get { return false; } }

		Random random = new Random();

		public SongInfo RandomSong
		{
			get
			{
				if(this.SongList.Count>0)
				{
					// The upper bound is exclusive, so with 3 songs num is 0, 1 or 2.
					var num=random.Next(0, this.SongList.Count);
					return this.SongList[num];
				}
				return null;
			}
		}
	}
}
