/*
 * Uploads matches, moves and files to a server over HTTP from one background worker. AddMatch,
 * AddMove and AddMatchFile each queue their change on a short thread that joins the previous one,
 * so changes land in call order. The worker started by Start locks the same dictionary about once
 * a second, registers new matches, posts the next unsent move key of each match and uploads
 * pending files. Requests carry an MD5 hash of data, login and password, and the first server
 * status error is kept for GetLastError.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.IO;
using System.Text;
using System.Xml;
using System.Security.Cryptography;
using System.Threading;

using Ralvoro.Types;

namespace Ralvoro.Inet
{
	public class NetTranslator
	{
		private string	_host = "";
		private string	_login = "";
		private string	_password = "";
		private string	_last_error = "";
		private MD5	_md5Hasher = MD5.Create();
		private Thread	run_thread;
		private Thread	last_adder;
		public	bool	suspended = false;
		
		/// <summary>
		/// Keyed by match guid; every read and write of it happens under a lock on this dictionary.
		/// </summary>
		private Dictionary<Guid, MatchInfo>	matches = new Dictionary<Guid, MatchInfo>();

		public NetTranslator(string host, string login, string password)
		{
			_host = host;
			_login = login;
			_password = password;
		}

		public void Stop()
		{
			if(run_thread != null)
			{
				suspended = true;
			}
		}

		public void Start()
		{
			run_thread = new System.Threading.Thread(new ThreadStart(run));
			run_thread.Start();
		}

		private void run()
		{
			// The flag is checked only here, so after Stop the worker finishes its current pass
			// and sleep before it exits.
			while(!suspended)
			{
				lock(matches)
				{
					foreach (MatchInfo match in matches.Values)
					{
						// Id 0 marks a match that is not yet registered on the server.
						if (match.id == 0)
						{
							match.id = saveMatch(match.info);

							// A failed registration leaves the worker loop altogether, not just
							// this match.
							if (match.id == -1)
							{
								return;
							}

							// Move key 0 asks the server for the last key it confirmed, so sending
							// resumes after that key. Without a readable key the match is registered
							// and asked again on the next pass.
							string	last_key = saveMove(match.id, 0, "", "");
							if (!match.SetLastSavedKey(last_key))
								match.id = 0;
						}
						else
						{
							MoveInfo	mi = match.GetNextUnsaved();

							if (mi != null)
							{
								// This is the same key GetNextUnsaved just used, so the key
								// confirmed below matches the moves that were sent.
								int move_key = match.GetNextUnsavedKey();

								string	move_rec = mi.move_record;
								bool	saved = true;

								foreach (string move in mi.moves)
								{
									// A post with no answer leaves the key unsaved, so the move is
									// sent again on the next pass.
									if (saveMove(match.id, move_key, move, move_rec) == "")
									{
										saved = false;
										break;
									}
									// The record goes only with the first move string of the key;
									// the rest carry an empty record.
									move_rec = "";
								}

								if (saved)
									match.SetLastSavedKey(move_key);
							}

							bool	uploaded = true;
							foreach (string format in match.GetFiles().Keys)
							{
								string	file = match.GetFiles()[format];
								uploaded = saveFile(match.info.MatchGuid, format, file) && uploaded;
							}

							// Files are cleared once all of them are uploaded; after a failure they
							// are sent again on the next pass.
							if (uploaded)
								match.GetFiles().Clear();
						}
					}
				}
				// Each pass sends one key per match, so a match with ten buffered moves needs at
				// least ten passes.
				Thread.Sleep(1000);
			}
		}

		private string request(string parameters)
		{
			try
			{
				UTF8Encoding encoding = new UTF8Encoding();
				byte[] utfbytes = encoding.GetBytes(parameters);

				// Posts form-encoded UTF-8 parameters to command.php; a network or HTTP error
				// gives an empty string instead of an exception.
				HttpWebRequest httpRequest = (HttpWebRequest)WebRequest.Create(_host + "/command.php");
				httpRequest.Method = "POST";
				httpRequest.ContentType = "application/x-www-form-urlencoded";
				httpRequest.ContentLength = utfbytes.Length;

				Stream stream = httpRequest.GetRequestStream();
				stream.Write(utfbytes, 0, utfbytes.Length);
				stream.Close();

				// The response is closed so that its connection goes back to the pool.
				using (HttpWebResponse httpResponse = (HttpWebResponse)httpRequest.GetResponse())
				{
				StreamReader responseStream = new StreamReader(httpResponse.GetResponseStream());
				return responseStream.ReadToEnd();
				}
			}
			catch (WebException)
			{
				return "";
			}
		}

		private string getResponseKeyValue(string response, string key)
		{
			try
			{
				// Only the text from the XML declaration to the end of the last closing RESPONSE
				// tag is parsed; 11 is that tag's length.
				int		starts = response.IndexOf("<?xml");
				int		ends = response.LastIndexOf("</RESPONSE>");

				if (starts > -1 && ends > -1)
				{
					string		response_xml = response.Substring(starts, ends - starts + 11);

					XmlDocument xmlDoc = new XmlDocument();
					xmlDoc.LoadXml(response_xml);

					XmlNodeList nodeList = xmlDoc.DocumentElement.GetElementsByTagName(key);

					// Exactly one element with the key's name must exist; zero or several
					// elements, a missing attribute or bad XML all give an empty string.
					if (nodeList != null && nodeList.Count == 1)
					{
						// Only the first non-OK status is kept; nothing here resets it.
						if (_last_error == "" && nodeList[0].Attributes["status"].Value != "OK")
							_last_error = nodeList[0].Attributes["status"].Value;

						return nodeList[0].Attributes["value"].Value;
					}
				}
			}
			catch (Exception)
			{
			}

			return "";
		}

		private string Encode(string source, Encoding from, Encoding to)
		{
			// Convert the string into a byte array.
			Decoder dec = from.GetDecoder();
			byte[] sourceBytes = to.GetBytes(source);
			int charCount = dec.GetCharCount(sourceBytes, 0, sourceBytes.Length);
			char[] chars = new Char[charCount];
			dec.GetChars(sourceBytes, 0, sourceBytes.Length, chars, 0);

			// Return the string.
			return new string(chars);
		}

		private string escape(string value)
		{
			// Null fields are sent as empty values.
			return value == null ? "" : Uri.EscapeDataString(value);
		}

		private int saveMatch(TSolvatoMatchParameters match)
		{
			string parameters;
			parameters = "command=match";
			parameters += "&GUID=" + match.MatchGuid.ToString();
			parameters += "&PW=" + escape(match.White.Name);
			parameters += "&PB=" + escape(match.Black.Name);
			parameters += "&score_max=" + match.WinCondition;
			// The date is the first ten characters of the start time text.
			parameters += "&date=" + match.StartDateTime.Substring(0, 10);
			parameters += "&level=" + match.MatchLevel;
			parameters += "&event=" + escape(match.Event);
			parameters += "&sponsor=" + escape(match.Sponsor);
			parameters += "&organizer=" + escape(match.Organizer);
			parameters += "&login=" + escape(_login);
			parameters += "&hash=" + hash(match.MatchGuid.ToString());

			int id = 0;

			try
			{
				string	response = request(parameters);
				// An empty or non-numeric value makes Parse throw, so the method returns -1, as it
				// also does once any server error has been recorded.
				id = Int32.Parse(getResponseKeyValue(response, "ID"));

				if (_last_error != "")
					throw new Exception(_last_error);

				return id;
			}
			catch (Exception)
			{
			}

			return -1;
		}

		private bool saveFile(Guid guid, string format, string file)
		{
			// The header and the file text form the body as they are, and the file is signed with
			// a hash of the match guid.
			string hdr = string.Format("FORMAT[{0}]GUID[{1}]LOGIN[{2}]HASH[{3}]DATA:", format, guid.ToString(), _login, hash(guid.ToString()));
			StringReader	sr = new StringReader(file);
			string	data = sr.ReadToEnd();
			byte[] buffer = System.Text.Encoding.UTF8.GetBytes(hdr + data);

			HttpWebRequest httpRequest = (HttpWebRequest)WebRequest.Create(_host + "/upload.php");
			httpRequest.Method = "POST";
			httpRequest.ContentType = "application/x-www-form-urlencoded";
			httpRequest.ContentLength = buffer.Length;

			try
			{
				Stream stream = httpRequest.GetRequestStream();
				stream.Write(buffer, 0, buffer.Length);
				stream.Close();

				using (HttpWebResponse httpResponse = (HttpWebResponse)httpRequest.GetResponse())
				{
				StreamReader responseStream = new StreamReader(httpResponse.GetResponseStream());
				responseStream.ReadToEnd();
				}
				// True only means the server answered; its reply is read and dropped.
				return true;
			}
			catch (WebException)
			{
				return false;
			}
		}

		private string saveMove(int match_id, int move_key, string move_str, string move_rec)
		{
			string parameters;
			parameters = "command=move";
			parameters += "&match_id=" + match_id;
			parameters += "&move_str=" + escape(move_str);
			parameters += "&move_rec=" + escape(move_rec);
			// The key goes out in lower-case hex with at least two digits, which SetLastSavedKey
			// parses back; key 0x30000 is sent as 30000.
			parameters += "&move_key=" + String.Format("{0:x2}", move_key);
			parameters += "&login=" + escape(_login);
			// Move posts are signed with a hash of the move text, so the key-0 query hashes the
			// empty string.
			parameters += "&hash=" + hash(move_str);

			string	response = request(parameters);

			return getResponseKeyValue(response, "LAST_MOVE");
		}

		private string hash(string str)
		{
			// MD5 over data, login and password in the system default encoding, returned as 32
			// lower-case hex characters.
			byte[] hash = _md5Hasher.ComputeHash(Encoding.Default.GetBytes(str + _login + _password));

			StringBuilder sBuilder = new StringBuilder();

			for (int i = 0; i < hash.Length; i++)
			{
				sBuilder.Append(hash[i].ToString("x2"));
			}

			return sBuilder.ToString();
		}

		public void AddMatch(TSolvatoMatchParameters info)
		{
			MatchInfo	match = new MatchInfo();

			match.info = info;

			// The queue is filled on a new short thread, so the caller never waits on the worker's
			// lock; each adder first waits for the one before it, so the calls reach the queue in
			// the caller's order.
			Thread	previous = last_adder;
			Thread	adder = new Thread(new ThreadStart( () => 
			{
				if (previous != null) previous.Join();
				lock(matches)
				{
					matches.Add(match.info.MatchGuid, match);
				}

				return;
			}));

			adder.Start();
			last_adder = adder;
		}

		public void AddMove(Guid guid, int game_no, int move_no, string[] move_str, string move_record = "")
		{
			Thread previous = last_adder;
			Thread adder = new Thread(new ThreadStart(() =>
			{
				MatchInfo	match;
				if (previous != null) previous.Join();
				lock(matches)
				{

					// A move for a guid that is not in the dictionary is dropped without notice.
					if (matches.ContainsKey(guid))
					{
						match = matches[guid];

						match.AddMove(game_no, move_no, move_str, move_record);
					}
				}
			}));

			adder.Start();
			last_adder = adder;
		}

		public void AddMatchFile(Guid guid, string format, string file)
		{
			Thread previous = last_adder;
			Thread adder = new Thread(new ThreadStart(() =>
			{
				MatchInfo	match;
				if (previous != null) previous.Join();
				lock(matches)
				{
					// Files for an unknown guid are dropped, and for a known one only the first
					// file of each format is kept until the upload clears them.
					if (matches.ContainsKey(guid))
					{
						match = matches[guid];

						match.AddFile(format, file);
					}
				}
			}));

			adder.Start();
			last_adder = adder;
		}

		public string GetLastError()
		{
			return _last_error;
		}
	}
}
