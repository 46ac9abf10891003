/*
 * Tracks named tricks in a string-to-bool map. The constructor leaves the map empty, and Reset
 * fills it with method, nosegrab and tailgrab set to false, so lookups need Reset first. The melee
 * and projectile checks read nosegrab and method.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Brirario
{
	public class TrickState
	{
		public Dictionary<string, bool> ActiveTricks;

		public TrickState()
		{
			ActiveTricks = new Dictionary<string, bool>();
		}

		public virtual void Reset()
		{
			ActiveTricks.Clear();
			ActiveTricks.Add("method", false);
			ActiveTricks.Add("nosegrab", false);
			ActiveTricks.Add("tailgrab", false);
		}

		public bool isMeleeTrickActive()
		{
			return IsTrickActive("nosegrab");
		}
		public bool isProjectileTrickActive()
		{
			return IsTrickActive("method");
		}
		public bool AreAnyTricksActive()
		{
			return ActiveTricks.ContainsValue(true);
		}

		public void EnableTrickState(string trickName)
		{
			// The indexer adds the name if it is absent.
			ActiveTricks[trickName] = true;
		}

		public bool IsTrickActive(string trickName)
		{
			// An absent name throws KeyNotFoundException.
			return ActiveTricks[trickName];
		}

		public int ActiveTrickCount()
		{
			// This counts the entries whose value is true.
			int Count = 0;
			foreach (KeyValuePair<string, bool> Trick in ActiveTricks)
            {
				if (Trick.Value)
                {
					Count++;
                }
            }
			return Count;
        }

		public override string ToString()
		{
			return "You must need to implement me now.";
		}
	}
}
