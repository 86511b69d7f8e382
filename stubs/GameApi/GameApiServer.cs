// Stand-in for the game's web API at https://api.arcadegame.example/API/..., the server that
// src/NetworkServiceController.cs posts to and src/UserProfilesCoordinator.cs reads answers from.
// A small HTTP server on 127.0.0.1 (HttpListener) that computes each answer from the requests it
// has had: accounts (mail, the MD5 password text as the client sends it, nickname, facebook id,
// verified flag), login tokens, high scores ranked by score, achievements and the QR code unlock
// flag (data_qrcode). As a real server, it keeps them across runs: in the file gameapi.json in the
// saved-data folder (UnityEngine.PlayerPrefs.Folder as it is at Start), read at Start and written
// after each request that changes them.
//
// Contract: the engine stand-in's WWW replaces "https://api.arcadegame.example" with the value of
// the environment variable ARCADE_API_URL (this server's BaseUrl, e.g. "http://127.0.0.1:5080")
// and keeps the path "/API/<endpoint>". Fields come from the query string and, for POST, from an
// application/x-www-form-urlencoded body. Every known endpoint answers 200 with a JSON object
// whose values are all strings (arrays of such objects for lists): {"result":"OK",...} or
// {"result":"ERROR","message":"..."}; any other path answers 404.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;

public class GameApiServer : IDisposable
{
	// The message texts the game compares (src/Constants.cs, JSONFieldValue), and two of our own.
	public const string AlreadyInUse = "Email Already in Use";
	public const string NickInUse = "Nickname Already in Use";
	public const string InvalidMail = "Invalid email address";
	public const string NotFound = "User Not Found";
	public const string MustVerify = "MUST_VERIFIED";
	public const string NotHighScore = "New score <= highscore";
	public const string MissingFields = "Missing parameters";
	public const string InvalidValue = "Invalid parameters";

	private class User
	{
		public string Mail, Password, Nickname, FacebookId, Language;
		public bool Consent, Unlocked, Verified = true;
		public long HighScore, ScoreOrder;
		public int ResentMails;
		public SortedDictionary<int, int> Achievements = new SortedDictionary<int, int>();
	}

	// What the state file holds; a token names its user by the user's place in Users.
	private class State
	{
		public List<User> Users = new List<User>();
		public Dictionary<string, int> Tokens = new Dictionary<string, int>();
		public long ScoreSequence;
	}

	// Non-ASCII text (nicknames) is written as is, not as \u escapes, so logged answers read plainly.
	private static readonly JsonSerializerOptions writeOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
	private static readonly JsonSerializerOptions stateOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping, IncludeFields = true, WriteIndented = true };

	private readonly object gate = new object();
	private readonly List<User> users = new List<User>();
	private readonly Dictionary<string, User> tokens = new Dictionary<string, User>();
	private readonly int requestedPort;
	private long scoreSequence;
	private string stateFile, savedState;
	private HttpListener listener;
	private Thread thread;

	// port 0 picks a free port on Start.
	public GameApiServer(int port)
	{
		if (port < 0 || port > 65535)
			throw new ArgumentOutOfRangeException("port");
		requestedPort = port;
	}

	// "http://127.0.0.1:PORT" without a trailing slash; null until Start.
	public string BaseUrl { get; private set; }

	public void Start()
	{
		if (listener != null)
			return;
		Load(Path.Combine(UnityEngine.PlayerPrefs.Folder, "gameapi.json"));
		for (int attempt = 0; listener == null; attempt++)
		{
			int port = requestedPort != 0 ? requestedPort : FreePort();
			HttpListener candidate = new HttpListener();
			candidate.Prefixes.Add("http://127.0.0.1:" + port + "/");
			try
			{
				candidate.Start();
				listener = candidate;
				BaseUrl = "http://127.0.0.1:" + port;
			}
			catch (HttpListenerException)
			{
				candidate.Close();
				if (requestedPort != 0 || attempt >= 9)
					throw;
			}
		}
		thread = new Thread(Listen) { IsBackground = true, Name = "GameApiServer" };
		thread.Start(listener);
	}

	public void Stop()
	{
		HttpListener current = listener;
		if (current == null)
			return;
		listener = null;
		current.Close();
		if (thread != Thread.CurrentThread)
			thread.Join(2000);
	}

	public void Dispose() => Stop();

	// For a test's own use: makes an account (un)verified. False when the mail is unknown.
	public bool SetVerified(string mail, bool verified)
	{
		lock (gate)
		{
			User user = FindByMail(mail);
			if (user != null)
				user.Verified = verified;
			Save();
			return user != null;
		}
	}

	// How many times the registration mail was asked to be sent again for this mail.
	public int ResentMailCount(string mail)
	{
		lock (gate)
			return FindByMail(mail)?.ResentMails ?? 0;
	}

	// Takes the state kept in this file, or none when there is no file yet.
	private void Load(string file)
	{
		lock (gate)
		{
			stateFile = file;
			savedState = File.Exists(file) ? File.ReadAllText(file) : null;
			State state = savedState != null ? JsonSerializer.Deserialize<State>(savedState, stateOptions) : new State();
			users.Clear();
			users.AddRange(state.Users);
			tokens.Clear();
			foreach (KeyValuePair<string, int> pair in state.Tokens)
				tokens[pair.Key] = users[pair.Value];
			scoreSequence = state.ScoreSequence;
		}
	}

	// Runs under the lock. Writes the state when it differs from what the file holds, through a
	// temporary file so that a run ending midway leaves the old state whole. Nothing before Start.
	private void Save()
	{
		if (stateFile == null)
			return;
		State state = new State { Users = users, Tokens = tokens.ToDictionary(p => p.Key, p => users.IndexOf(p.Value)), ScoreSequence = scoreSequence };
		string text = JsonSerializer.Serialize(state, stateOptions);
		if (text == savedState)
			return;
		Directory.CreateDirectory(Path.GetDirectoryName(stateFile));
		File.WriteAllText(stateFile + ".tmp", text);
		File.Move(stateFile + ".tmp", stateFile, true);
		savedState = text;
	}

	private static int FreePort()
	{
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		return port;
	}

	private void Listen(object state)
	{
		HttpListener own = (HttpListener)state;
		while (own.IsListening)
		{
			try
			{
				HttpListenerContext context = own.GetContext();
				ThreadPool.QueueUserWorkItem(c => Serve((HttpListenerContext)c), context);
			}
			catch (Exception)
			{
			}
		}
	}

	private void Serve(HttpListenerContext context)
	{
		HttpListenerResponse response = context.Response;
		try
		{
			string path = context.Request.Url.AbsolutePath;
			JsonObject answer = null;
			if (path.StartsWith("/API/", StringComparison.Ordinal))
			{
				Dictionary<string, string> fields = ReadFields(context.Request);
				lock (gate)
				{
					answer = Answer(path.Substring(5), fields);
					Save();
				}
			}
			byte[] body = Encoding.UTF8.GetBytes(answer != null ? answer.ToJsonString(writeOptions) : "Not Found");
			response.StatusCode = answer != null ? 200 : 404;
			response.ContentType = (answer != null ? "application/json" : "text/plain") + "; charset=utf-8";
			response.ContentLength64 = body.Length;
			response.OutputStream.Write(body, 0, body.Length);
		}
		catch (Exception)
		{
			try { response.StatusCode = 500; } catch (Exception) { }
		}
		finally
		{
			try { response.Close(); } catch (Exception) { }
		}
	}

	private static Dictionary<string, string> ReadFields(HttpListenerRequest request)
	{
		string text = request.Url.Query.TrimStart('?');
		if (request.HasEntityBody)
		{
			using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
				text += "&" + reader.ReadToEnd();
		}
		Dictionary<string, string> fields = new Dictionary<string, string>();
		foreach (string pair in text.Split('&', StringSplitOptions.RemoveEmptyEntries))
		{
			int equals = pair.IndexOf('=');
			string name = equals < 0 ? pair : pair.Substring(0, equals);
			fields[Decode(name)] = equals < 0 ? string.Empty : Decode(pair.Substring(equals + 1));
		}
		return fields;
	}

	private static string Decode(string text) => Uri.UnescapeDataString(text.Replace('+', ' '));

	// Runs under the lock. Null (404) for an unknown endpoint.
	private JsonObject Answer(string endpoint, Dictionary<string, string> f)
	{
		switch (endpoint)
		{
			case "registerUser": return Register(f, false);
			case "registerFacebookUser": return Register(f, true);
			case "userLogin": return Login(f);
			case "resendRegistrationEmail": return ResendMail(f);
			case "changePassword": return ChangePassword(f);
			case "getHighscore": return HighScore(f);
			case "scripts/high_score_updater.php": return Ok();
		}
		bool needsToken = endpoint == "setUserScore" || endpoint == "getUserHighscore" || endpoint == "getAchievements"
			|| endpoint == "setAchievementStatus" || endpoint == "getUserInfo" || endpoint == "setUserInfo";
		if (!needsToken)
			return null;
		User user;
		if (!tokens.TryGetValue(Field(f, "user_token"), out user))
			return Error(NotFound);
		switch (endpoint)
		{
			case "setUserScore": return SetScore(user, f);
			case "getUserHighscore": return UserHighScore(user, f);
			case "getAchievements": return Achievements(user);
			case "setAchievementStatus": return SetAchievement(user, f);
			case "getUserInfo": return UserInfo(user);
			default: return SetUserInfo(user, f);
		}
	}

	private JsonObject Register(Dictionary<string, string> f, bool facebook)
	{
		string mail = Field(f, "email").Trim(), nickname = Field(f, "nickname").Trim();
		string password = Field(f, "password"), facebookId = facebook ? Field(f, "facebook_id") : string.Empty;
		if (!ValidMail(mail))
			return Error(InvalidMail);
		if (nickname.Length == 0 || password.Length == 0 || (facebook && facebookId.Length == 0))
			return Error(MissingFields);
		if (FindByMail(mail) != null || (facebook && users.Any(u => u.FacebookId == facebookId)))
			return Error(AlreadyInUse);
		if (users.Any(u => string.Equals(u.Nickname, nickname, StringComparison.OrdinalIgnoreCase)))
			return Error(NickInUse);
		User user = new User { Mail = mail, Password = password, Nickname = nickname, FacebookId = facebookId,
			Consent = Field(f, "privacy_consenso") == "1", Language = Field(f, "language") };
		users.Add(user);
		return WithToken(user);
	}

	// By email, or by facebook_id when no email is sent. A wrong password reads as an unknown
	// user; the right one on an unverified account gives MUST_VERIFIED and no token.
	private JsonObject Login(Dictionary<string, string> f)
	{
		string mail = Field(f, "email").Trim(), facebookId = Field(f, "facebook_id"), password = Field(f, "password");
		User user = mail.Length > 0 ? FindByMail(mail)
			: facebookId.Length > 0 ? users.FirstOrDefault(u => u.FacebookId == facebookId) : null;
		if (user == null || password.Length == 0 || password != user.Password)
			return Error(NotFound);
		return user.Verified ? WithToken(user) : Error(MustVerify);
	}

	// No mail is sent: the request is only counted (ResentMailCount).
	private JsonObject ResendMail(Dictionary<string, string> f)
	{
		User user = FindByMail(Field(f, "email"));
		if (user == null)
			return Error(NotFound);
		user.ResentMails++;
		return Ok();
	}

	// The client sends the mail and the MD5 of the new password; it takes effect at once.
	private JsonObject ChangePassword(Dictionary<string, string> f)
	{
		User user = FindByMail(Field(f, "email"));
		if (user == null)
			return Error(NotFound);
		if (Field(f, "password").Length == 0)
			return Error(MissingFields);
		user.Password = Field(f, "password");
		return Ok();
	}

	private JsonObject SetScore(User user, Dictionary<string, string> f)
	{
		long score;
		if (!long.TryParse(Field(f, "score"), out score) || score < 0 || score > int.MaxValue)
			return Error(InvalidValue);
		if (score <= user.HighScore)
			return Error(NotHighScore);
		user.HighScore = score;
		user.ScoreOrder = ++scoreSequence;
		JsonObject answer = Ok();
		answer["user_highscore"] = score.ToString();
		answer["user_position"] = (Ranked().IndexOf(user) + 1).ToString();
		return answer;
	}

	// The entries around the user's own rank (highscore_entries of them, default 10). A user with
	// no score yet gets an empty user_position, which the client reads as "not ranked".
	private JsonObject UserHighScore(User user, Dictionary<string, string> f)
	{
		int entries = Clamp(Number(Field(f, "highscore_entries"), 10), 1, 100);
		List<User> ranked = Ranked();
		int index = ranked.IndexOf(user);
		int start = Math.Max(0, Math.Min(index - (entries - 1) / 2, ranked.Count - entries));
		JsonObject answer = Ok();
		answer["user_position"] = index < 0 ? string.Empty : (index + 1).ToString();
		answer["user_highscore"] = user.HighScore.ToString();
		answer["tot_positions"] = ranked.Count.ToString();
		answer["highscore_snapshot"] = index < 0 ? new JsonArray() : Snapshot(ranked, start, entries);
		return answer;
	}

	// position is a 0-based offset into the ranking; entries how many to give (default 10).
	private JsonObject HighScore(Dictionary<string, string> f)
	{
		int offset = Number(Field(f, "position"), 0), entries = Number(Field(f, "entries"), 10);
		if (offset == int.MinValue || entries == int.MinValue)
			return Error(InvalidValue);
		List<User> ranked = Ranked();
		JsonObject answer = Ok();
		answer["tot_positions"] = ranked.Count.ToString();
		answer["highscore_snapshot"] = Snapshot(ranked, Math.Max(0, offset), Clamp(entries, 0, 100));
		return answer;
	}

	private JsonObject Achievements(User user)
	{
		JsonArray list = new JsonArray();
		foreach (KeyValuePair<int, int> pair in user.Achievements)
		{
			string name = pair.Key == 7 ? "Master Of Oblivion" : "Achievement " + pair.Key;
			list.Add(new JsonObject { ["id"] = pair.Key.ToString(), ["name"] = name, ["percent"] = pair.Value.ToString() });
		}
		JsonObject answer = Ok();
		answer["achievements"] = list;
		return answer;
	}

	// Keeps the highest percent reached for each id: a device with older progress can't lower it.
	private JsonObject SetAchievement(User user, Dictionary<string, string> f)
	{
		int id = Number(Field(f, "achievement_id"), int.MinValue);
		int percent = Number(Field(f, "achievement_status"), int.MinValue);
		if (id <= 0 || percent < 0 || percent > 100)
			return Error(InvalidValue);
		int old;
		if (!user.Achievements.TryGetValue(id, out old) || old < percent)
			user.Achievements[id] = percent;
		return Ok();
	}

	private JsonObject UserInfo(User user)
	{
		JsonObject answer = Ok();
		answer["email"] = user.Mail;
		answer["nickname"] = user.Nickname;
		answer["user_highscore"] = user.HighScore.ToString();
		answer["data_qrcode"] = user.Unlocked ? "1" : "0";
		return answer;
	}

	// data_qrcode "1" unlocks the extras, "0" locks them again.
	private JsonObject SetUserInfo(User user, Dictionary<string, string> f)
	{
		string flag = Field(f, "data_qrcode");
		if (flag != "0" && flag != "1")
			return Error(InvalidValue);
		user.Unlocked = flag == "1";
		return Ok();
	}

	// A new token on each login or registration; earlier ones stay valid.
	private JsonObject WithToken(User user)
	{
		string token = RandomNumberGenerator.GetHexString(32, true);
		tokens[token] = user;
		JsonObject answer = Ok();
		answer["user_token"] = token;
		answer["nickname"] = user.Nickname;
		return answer;
	}

	private User FindByMail(string mail)
	{
		mail = (mail ?? string.Empty).Trim();
		return mail.Length == 0 ? null : users.FirstOrDefault(u => string.Equals(u.Mail, mail, StringComparison.OrdinalIgnoreCase));
	}

	// Best score first; equal scores in the order they were reached. Unscored users are not ranked.
	private List<User> Ranked() => users.Where(u => u.HighScore > 0).OrderByDescending(u => u.HighScore).ThenBy(u => u.ScoreOrder).ToList();

	// Ranks are 1-based.
	private static JsonArray Snapshot(List<User> ranked, int start, int count)
	{
		JsonArray list = new JsonArray();
		for (int i = start; i < ranked.Count && i < start + count; i++)
			list.Add(new JsonObject { ["user"] = ranked[i].Nickname, ["score"] = ranked[i].HighScore.ToString(), ["position"] = (i + 1).ToString() });
		return list;
	}

	// One "@" with something before it, and a dotted domain with no empty part; no spaces.
	private static bool ValidMail(string mail)
	{
		string[] parts = mail.Split('@');
		if (parts.Length != 2 || parts[0].Length == 0 || mail.Any(char.IsWhiteSpace))
			return false;
		string[] domain = parts[1].Split('.');
		return domain.Length >= 2 && domain.All(p => p.Length > 0);
	}

	private static string Field(Dictionary<string, string> f, string name) => f.TryGetValue(name, out string value) ? value : string.Empty;

	// The number in text, fallback when the text is empty, int.MinValue when it is not a number.
	private static int Number(string text, int fallback)
	{
		int value;
		if (text.Trim().Length == 0)
			return fallback;
		return int.TryParse(text.Trim(), out value) ? value : int.MinValue;
	}

	private static int Clamp(int value, int min, int max) => Math.Max(min, Math.Min(max, value));

	private static JsonObject Ok() => new JsonObject { ["result"] = "OK" };

	private static JsonObject Error(string message) => new JsonObject { ["result"] = "ERROR", ["message"] = message };
}
