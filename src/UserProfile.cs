/*
 * Holds a player's account data, XP and achievement progress, and converts the profile to and from
 * a single text string. Serialize writes key=value pairs separated by ';'. Deserialize splits that
 * text and routes each pair through SetValue into a fresh default profile. Rank is derived from XP
 * through RankTresholds rather than stored, and the achievement methods update the list in place,
 * setting Dirty when progress changes.
 */
using System.Collections.Generic;
using System.Text;
using System;

public class UserProfile
{	
	private string					token;
	private string					mail;
	private string					name;
	private string					facebookID;
	private string					password;
	private long					highScore;
	private int						xp;
	private bool					unlockedExtra;	
	private	List<Achievement>		achievements		= new List<Achievement>();
	
	/// <summary>
	/// Values must not contain ';', since Deserialize splits on it first. An '=' inside a value
	/// survives, because each pair is split at its first '=' only.
	/// </summary>
	private static readonly char	[] pairSeparator	= new char[] { ';' };
    private static readonly char	[] keyValueSeparator= new char[] { '=' };
	
	public enum Rank 
	{
		unranked = 0,
		rookie,
		scientist,
		professor,
		expert,
		guru,
		length
	}
	
	/// <summary>
	/// Each entry is the lower XP bound for one Rank, from unranked to guru. UserRank reads one
	/// entry per rank below length, so the array needs at least that many entries.
	/// </summary>
	public static int[] RankTresholds = { 0, 1000, 2000, 3000, 4000, 5000 };	
	
	public UserProfile()
	{
		Mail			= "None";
		Name			= "None";
		Token			= "None";
		FacebookID		= "None";
		password		= "None";
		XP				= 0;
		HighScore		= -1;
		achievements	= new List<Achievement>();
	}
	
	/// <summary>
	/// Leaves XP and HighScore at 0 and keeps the field-initialized empty achievement list, whereas
	/// the default constructor sets HighScore to -1.
	/// </summary>
	public UserProfile(string mail, string password, string name, string token, string facebookID = "None")
	{
		this.mail		= mail;
		this.name		= name;
		this.token		= token;
		this.facebookID	= facebookID;
		this.password	= password;
	}
	
	public string	Token
	{
		get { return token; }
		set { token = value; }
	}
	
	public string	Mail
	{
		get { return mail; }
		set { mail = value; }
	}
	
	public string	Name
	{
		get { return name; }
		set {name = value; }
	}
	
	public string	FacebookID
	{
		get { return facebookID; }
		set { facebookID = value; }		
	}
	
	public string	Password
	{
		get { return password; }
		set { password = value; }
	} 
	
	public long		HighScore
	{
		get { return highScore; }
		set { highScore = value; }
	}
	
	public int XP
	{
		get { return xp; }
		set { xp = value; }		
	}
	
	public bool	UnlockedExtra
	{
		get { return unlockedExtra; }
		set { unlockedExtra = value; }
	}
	
	public Rank UserRank
	{
		get
		{
            // Finds the first threshold above XP and steps back one. With XP 2500 the loop breaks
            // at i 3 (2500 < 3000), giving scientist. XP of 5000 or more runs to i 6 and gives
            // guru, and XP below 1000, including negative XP, gives unranked.
            int i;
            
			for (i = 0; i < (int)Rank.length; ++i)
			{
				if ( XP < RankTresholds[i] ) break;
			}
			int ret = i - 1 >= 0 ? i - 1 : 0;
			return (Rank)ret;
		}
	}
	
	public	List<Achievement>	Achievements
	{
		get { return achievements; }
		set { achievements = value; }
	}
	
	public	bool	Dirty
	{
		get; set;
	}
	
	public static string Serialize(UserProfile up)
	{
		if (up == null) return string.Empty;
		
		StringBuilder sb = new StringBuilder();
		
		sb.Append("Token"); //PASSWORD IS INCLUDED!
		sb.Append(keyValueSeparator);
		sb.Append(up.Token);		
		sb.Append(pairSeparator);
		
		sb.Append("Mail");
		sb.Append(keyValueSeparator);
		sb.Append(up.Mail);		
		sb.Append(pairSeparator);
		
		sb.Append("Password");
		sb.Append(keyValueSeparator);
		sb.Append(up.Password);		
		sb.Append(pairSeparator);
		
		sb.Append("Name");
		sb.Append(keyValueSeparator);
		sb.Append(up.Name);		
		sb.Append(pairSeparator);
		
		sb.Append("FacebookID");
		sb.Append(keyValueSeparator);
		sb.Append(up.FacebookID);
		sb.Append(pairSeparator);
		
		sb.Append("Rank");
		sb.Append(keyValueSeparator);
		// Rank is written out but SetValue has no case for it, so after loading it is recomputed
		// from XP.
		sb.Append(up.UserRank);		
		sb.Append(pairSeparator);	
		
		sb.Append("XP");
		sb.Append(keyValueSeparator);
		sb.Append(up.XP);		
		sb.Append(pairSeparator);
		
		sb.Append("HighScore");
		sb.Append(keyValueSeparator);
		sb.Append(up.HighScore);
		sb.Append(pairSeparator);
		
		// Each achievement gets its own repeated "Achievements" key, and Deserialize adds one list
		// entry per occurrence.
		for (int i = 0; i < up.Achievements.Count; ++i)
		{
			sb.Append("Achievements");
			sb.Append(keyValueSeparator);
		    sb.Append(Achievement.Serialize(up.Achievements[i]));
			sb.Append(pairSeparator);
		}
		
		
		sb.Append("UnlockedExtra");
		sb.Append(keyValueSeparator);
		// The last pair has no trailing ';'. A bool appends as "True" or "False", which matches
		// the TrueString comparison in SetValue.
		sb.Append(up.UnlockedExtra);
		
		return sb.ToString();		
	}
	
	public static UserProfile Deserialize(string serialized)
	{
		if (string.IsNullOrEmpty(serialized)) return null;
		
		// Empty pieces, such as those from ";;", are dropped. Pieces without '=' are skipped, and
		// unknown keys fall through SetValue's switch.
		string[] lines		= serialized.Split(pairSeparator, StringSplitOptions.RemoveEmptyEntries);
		
		UserProfile	up		= new UserProfile();
		
		foreach (string line in lines)
		{
			string[] pair	= line.Split(keyValueSeparator, 2); //sep must be =
			if (pair.Length != 2) continue; //invalid
			SetValue(up, pair[0], pair[1]);
		}
		
		return up;		
	}
	
	
	private static void SetValue(UserProfile up, string key, string value)
	{
		switch (key)
		{			
			case "Mail":	up.Mail			= value;								break;
			case "Password":up.password		= value;								break;
			case "Token":	up.Token		= value;								break;
			case "Name":	up.Name			= value;								break;
			case "FacebookID": up.FacebookID= value; 								break;
			// TryParse leaves 0 on unparsable text, so a bad number becomes 0. An absent key keeps
			// the default of -1 for HighScore or 0 for XP.
			case "HighScore":long hs		= 0;long.TryParse(value, out hs);		up.HighScore = hs;	  break;
			case "XP":		int xp			= 0;int.TryParse(value, out xp);		up.XP		= xp;	  break;
			case "Achievements": up.Achievements.Add( Achievement.Deserialize(value) ); break;
			case "UnlockedExtra": up.UnlockedExtra = Boolean.TrueString.Equals(value); break;
		}
	}	
	
	
	public void SetAchievementStatus(Achievement status)
	{
		if (status == null || status.ID <= Achievement.Type.None || status.ID >= Achievement.Type.Length) return;
		
	    foreach (Achievement record in Achievements)
	    {
			if (record == null) continue;
	        if (record.ID == status.ID) 
	        {
	            // Progress only rises: with 40 stored, an incoming 70 is kept and marks Dirty,
	            // while an incoming 30 leaves the record unchanged.
	            if (record.Percent < status.Percent) { record.Percent = status.Percent; Dirty = true; }
				return;
	        }
	    }
	    //add a new one
	    Achievement newAchievement = new Achievement();
	    // A copy is stored, so later changes to the caller's object do not reach the profile.
	    newAchievement.ID = status.ID;
	    newAchievement.Name = status.Name;
	    newAchievement.Percent = status.Percent;
	    Achievements.Add(newAchievement);
	    Dirty = true;
	}
	
	public Achievement GetAchievementStatus(Achievement.Type ID)
	{
		if (ID <= Achievement.Type.None || ID >= Achievement.Type.Length) return null;
		
		foreach (Achievement a in Achievements)
		{
			if (a != null && a.ID == ID) return a;
		}
		
		return null;
	}
	

	public Achievement 	GetAchievementStatus(Achievement status)
	{
		if (status == null || status.ID <= Achievement.Type.None || status.ID >= Achievement.Type.Length) return null;
		
	    // Unlike the ID overload, a missing record is created with 0 percent and added, so a valid
	    // ID never yields null here.
	    Achievement ret = GetAchievementStatus(status.ID);
		//better to return default, otherwise we may end up with a totally negative achievement object!
		if (ret == null) 
		{
			ret = new Achievement() { ID = status.ID, Name = status.Name, Percent = 0 };
			Achievements.Add(ret);
			Dirty = true;
		}
		
		return ret;
	}
}
