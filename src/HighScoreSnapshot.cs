/*
 * Holds a user name, a score and a position as plain settable values, which default to "None", -1
 * and -1 until assigned.
 */
using UnityEngine;

public class HighScoreSnapshot
{
	private string userName = "None";
	private int    score    = -1;
	private int    position = -1;
	
	public string UserName { get{ return userName; } set{ userName = value; } }
	public int Score { get{ return score; } set{ score = value; } }
	public int Position { get{ return position; } set{ position = value; } }
}
