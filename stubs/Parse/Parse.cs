// Stand-in for the Parse SDK (ParseClient, ParseInitializeBehaviour, ParseObject, ParseQuery): queries read the
// objects of a local JSON file instead of the server and complete later, never inline.
// The file is {"ClassName": [{"field": value, ...}, ...], ...}; its path is the environment variable
// PARSE_DATA_FILE, by default Parse/ParseData.json beside the program.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using UnityEngine;

namespace Parse
{
	public static class ParseClient
	{
		// Host member: the server Initialize was given (no request goes to it).
		public static string Server { get; private set; }

		/// <summary>
		/// The application id and key are ignored and only the server is kept here; unlike the SDK,
		/// no query ever sends a request to it.
		/// </summary>
		public static void Initialize(string applicationId, string key, string server)
		{
			Server = server;
		}

		internal static string dataFile
		{
			get
			{
				string path = Environment.GetEnvironmentVariable("PARSE_DATA_FILE");
				return string.IsNullOrEmpty(path) ? Path.Combine(AppContext.BaseDirectory, "Parse", "ParseData.json") : path;
			}
		}
	}

	/// <summary>
	/// This component is empty here, unlike the SDK's component, which initializes the client from
	/// its inspector settings when it wakes.
	/// </summary>
	public class ParseInitializeBehaviour : MonoBehaviour
	{
	}

	public class ParseObject
	{
		private string className;
		private Dictionary<string, object> fields;

		internal ParseObject(string className, Dictionary<string, object> fields)
		{
			this.className = className;
			this.fields = fields;
		}

		public static ParseQuery<ParseObject> GetQuery(string className)
		{
			return new ParseQuery<ParseObject>(className, new List<KeyValuePair<string, object>>());
		}

		internal bool hasEqual(string key, object value)
		{
			object own;
			if (!fields.TryGetValue(key, out own))
			{
				return false;
			}
			if (isNumber(own) && isNumber(value))
			{
				return Convert.ToDouble(own) == Convert.ToDouble(value);
			}
			return Equals(own, value);
		}

		private static bool isNumber(object value)
		{
			return value is long || value is int || value is double || value is float || value is short || value is decimal;
		}
	}

	public class ParseQuery<T> where T : ParseObject
	{
		private string className;
		private List<KeyValuePair<string, object>> conditions;

		internal ParseQuery(string className, List<KeyValuePair<string, object>> conditions)
		{
			this.className = className;
			this.conditions = conditions;
		}

		public ParseQuery<T> WhereEqualTo(string key, object value)
		{
			List<KeyValuePair<string, object>> more = new List<KeyValuePair<string, object>>(conditions);
			more.Add(new KeyValuePair<string, object>(key, value));
			return new ParseQuery<T>(className, more);
		}

		// Reads the file now; the task completes a frame later (or after 50 ms if no frames run).
		public Task<IEnumerable<T>> FindAsync()
		{
			TaskCompletionSource<IEnumerable<T>> source = new TaskCompletionSource<IEnumerable<T>>(TaskCreationOptions.RunContinuationsAsynchronously);
			IEnumerable<T> found = null;
			Exception error = null;
			try
			{
				found = find();
			}
			catch (Exception e)
			{
				error = e;
			}
			Action complete = delegate
			{
				if (error != null)
				{
					source.TrySetException(error);
				}
				else
				{
					source.TrySetResult(found);
				}
			};
			EngineHost.Later(1, complete);
			Task.Delay(50).ContinueWith(delegate { complete(); });
			return source.Task;
		}

		private List<T> find()
		{
			List<T> found = new List<T>();
			using (JsonDocument document = JsonDocument.Parse(File.ReadAllText(ParseClient.dataFile)))
			{
				JsonElement objects;
				if (!document.RootElement.TryGetProperty(className, out objects))
				{
					return found;
				}
				foreach (JsonElement item in objects.EnumerateArray())
				{
					Dictionary<string, object> fields = item.EnumerateObject().ToDictionary(field => field.Name, field => valueOf(field.Value));
					ParseObject parsed = new ParseObject(className, fields);
					if (conditions.All(condition => parsed.hasEqual(condition.Key, condition.Value)))
					{
						found.Add((T)parsed);
					}
				}
			}
			return found;
		}

		private static object valueOf(JsonElement value)
		{
			switch (value.ValueKind)
			{
				case JsonValueKind.String:
					return value.GetString();
				case JsonValueKind.Number:
					long whole;
					return value.TryGetInt64(out whole) ? (object)whole : value.GetDouble();
				case JsonValueKind.True:
					return true;
				case JsonValueKind.False:
					return false;
				case JsonValueKind.Null:
					return null;
				default:
					// Objects and arrays stay as raw JSON text in this stub, where the SDK decodes
					// them into dictionaries and lists.
					return value.GetRawText();
			}
		}
	}
}
