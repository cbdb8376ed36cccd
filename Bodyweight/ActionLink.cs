/*
 * Pairs a display name with an action to run on selection.
 */
using System;

namespace Bodyweight
{
	public class ActionLink
	{
		public string Name { get; set; }
		public Action WhenSelected { get; set; }

        public ActionLink()
		{
		}
	}
}
