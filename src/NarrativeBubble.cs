/*
 * Holds one piece of narrative text and who says it: an athlete, a coach, a commissioner or
 * nobody. The text sits in a StringBuilder, so callers can edit it after construction.
 */
using UnityEngine;
using System.Text;

public class NarrativeBubble {
	public StringBuilder processedContent;
	public Athlete player;
	public Coach theCoach;
	public Commissioner theCommissioner;
	public string context;
	public int playerIndex;
	
	#region Initializer
		/// <summary>
		/// Each constructor sets one speaker reference and leaves the other two null. isCallout
		/// depends on this.
		/// </summary>
		public NarrativeBubble(Athlete thePlayer, string rawContent, int index) {
			player = thePlayer;
			theCoach = null;
			theCommissioner = null;
			playerIndex = index;
			processedContent = new StringBuilder( rawContent );
		}
		
		public NarrativeBubble(Coach coach, string rawContent, int index) {
			player = null;
			theCoach = coach;
			theCommissioner = null;
			playerIndex = index;
			processedContent = new StringBuilder( rawContent );
		}
		
		public NarrativeBubble(Commissioner commissioner, string rawContent, int index) {
			player = null;
			theCoach = null;
			theCommissioner = commissioner;
			playerIndex = index;
			processedContent = new StringBuilder( rawContent );
		}

        public NarrativeBubble(string rawContent, int index) {
            player = null;
            theCoach = null;
            theCommissioner = null;
            playerIndex = index;
            processedContent = new StringBuilder(rawContent);
        }
	#endregion
	
	/// <summary>
	/// Returns true when no speaker is set. That happens with the text-only constructor, or when a
	/// null speaker is passed to one of the others.
	/// </summary>
	public bool isCallout () {
		if(player!=null) {
			return false;
		}
		
		if(theCoach!=null) {
			return false;
		}
		
		if(theCommissioner!=null) {
			return false;
		}
		
		return true;
	}
	
	public string contentAsString () {
		return processedContent.ToString();
	}
}
