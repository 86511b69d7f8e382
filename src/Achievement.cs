/*
 * Holds one achievement's id, name and completion percent, serializable by Unity, and converts it
 * to and from a flat text record. Serialize writes three key_value pairs joined by commas, e.g.
 * "achievement_ID_3,achievement_Name_Jump,achievement_Percent_50". Deserialize splits that record
 * back into pairs and passes each key and value to SetValue, which fills the matching property.
 */
using System;
using System.Text;

using UnityEngine;

[Serializable]
public class Achievement {

    /// <summary>
    /// Length is one past the highest real id and is the upper bound for the ID setter's range
    /// check.
    /// </summary>
    public enum Type {
        None = -1,
        ACHIEVEMENT_1 = 1,
        ACHIEVEMENT_2 = 2,
        ACHIEVEMENT_3 = 3,
        ACHIEVEMENT_4 = 4,
        ACHIEVEMENT_5 = 5,
        ACHIEVEMENT_6 = 6,
        ACHIEVEMENT_7 = 7,

        Length = 8,
    }

    /// <summary>
    /// Serialize and Deserialize share these separators, so changing either one changes the record
    /// format in both directions.
    /// </summary>
    public static readonly char[] pairSeparator = new char[] { ',' };
    public static readonly char[] keyValueSeparator = new char[] { '_' };

    [SerializeField]
    private Achievement.Type id = Achievement.Type.None;
    [SerializeField]
    private string name = "None";
    [SerializeField]
    private int percent;

    public Achievement.Type ID {
        get {
            return this.id;
        }
        set {
            // Only values from -1 to 7 are kept; for example, 9 or -2 is stored as None.
            if (value >= Achievement.Type.Length || value < Achievement.Type.None) {
                this.id = Achievement.Type.None;
                return;
            }
            this.id = value;
        }
    }

    public string Name {
        get {
            return this.name;
        }
        set {
            this.name = value;
        }
    }

    public int Percent {
        get {
            return this.percent;
        }
        set {
            this.percent = value;
        }
    }

    public static string Serialize(Achievement a) {
        if (a == null) {
            return string.Empty;
        }
        StringBuilder builder = new StringBuilder();
        builder.Append("achievement_ID");
        builder.Append(Achievement.keyValueSeparator);
        builder.Append((int)a.ID);
        builder.Append(Achievement.pairSeparator);
        builder.Append("achievement_Name");
        builder.Append(Achievement.keyValueSeparator);
        builder.Append(a.Name);
        builder.Append(Achievement.pairSeparator);
        builder.Append("achievement_Percent");
        builder.Append(Achievement.keyValueSeparator);
        builder.Append(a.Percent);
        return builder.ToString();
    }

    public static Achievement Deserialize(string serialized) {
        if (string.IsNullOrEmpty(serialized)) {
            return null;
        }
        // Empty pieces, such as those from a trailing or doubled comma, are dropped before
        // parsing.
        string[] pairs = serialized.Split(Achievement.pairSeparator, StringSplitOptions.RemoveEmptyEntries);
        Achievement achievement = new Achievement();
        foreach (string text in pairs) {
            // The limit of 3 splits "achievement_Name_My_Ship" into "achievement", "Name" and
            // "My_Ship", so underscores inside a value survive; pairs with fewer than three parts
            // are skipped.
            string[] separation = text.Split(Achievement.keyValueSeparator, 3);
            if (separation.Length != 3) {
                continue;
            }
            // Rejoins the two key halves with '_' to rebuild the key that Serialize wrote.
            Achievement.SetValue(achievement, separation[0] + Achievement.keyValueSeparator[0] + separation[1], separation[2]);
        }
        return achievement;
    }

    public static void SetValue(Achievement a, string key, string value) {
        if (key != null) {
            if (!(key == "achievement_ID")) {
                if (!(key == "achievement_Name")) {
                    if (key == "achievement_Percent") {
                        int percent = -1;
                        // int.TryParse writes 0 on failure, so a non-numeric value gives 0, not
                        // -1.
                        int.TryParse(value, out percent);
                        a.Percent = percent;
                        return;
                    }
                } else {
                    a.Name = value;
                    return;
                }
            } else {
                int id = -1;
                int.TryParse(value, out id);
                // The cast value still passes through the ID setter's range check.
                a.ID = (Achievement.Type)id;
                return;
            }
        }
    }
}
