public class Utils
{
    /// <summary>
    /// email must not be null, because Split is called on it directly.
    /// </summary>
    public static bool VerifyEmailAddress(string email)
    {
        //deny if doesnt have a @ sign
        string[] split1 = email.Split('@');
        // Exactly one @ is required. Either side of it may be empty.
        if (split1.Length == 2)
        {
            // the username is left of the @ symbol, the domain is right
      
            // break domain into EXTENSION & DOMAIN NAME
            string[] split2 = split1[1].Split('.');
            // Only the last dot part must be non-empty, so "@x.y" passes.
            if (split2.Length >= 2 && split2[split2.Length - 1].Length > 0)
            {
                // domain extension must be the last part of the domain (i.e. x.com, x.org, x.net, x.us, x.edu, etc.)
                // domain name must contain something
                return true;
            }
        }
        return false;
    }
}
