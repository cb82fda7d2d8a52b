/*
 * Provides stateless extension methods for data rows and tables, enums, dictionaries and query
 * strings, dates, JSON, images, and string conversion, splitting and escaping. Most methods stand
 * alone and read only their arguments; the only shared state is one static JSON settings object
 * that ToCamelCaseJson reuses. Some methods call each other: the string overload of ToBase64String
 * maps an extension to an image format, ToDictionary uses NameValueCollectionToDict, and
 * OrderByLogical sorts through StrCmpLogical and the native StrCmpLogicalW. Many string helpers
 * return an empty string, null or false for empty input instead of throwing, but each method picks
 * its own rule.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.Dynamic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using Quicker.Public.Annotations;
using Quicker.Utilities.Pinyin;


namespace Quicker.Public.Extensions
{
	/// <summary>
	/// Static so that every public method can be called as an extension on its first parameter
	/// type.
	/// </summary>
	public static class CommonExtensions
	{
		/// <summary>
		/// A null collection is treated the same as an empty one, so callers need no separate null
		/// check.
		/// </summary>
		public static bool HasData<T>(this ICollection<T> collection)
		{
			return collection != null && collection.Count > 0;
		}

		public static Dictionary<string, object> ToDict(this DataRow row)
		{
			// A null row gives null rather than an empty dictionary.
			if (row == null)
			{
				return null;
			}
			Dictionary<string, object> dictionary = new Dictionary<string, object>();
			foreach (DataColumn column in row.Table.Columns)
			{
				// Keys follow the table's column order, and DBNull cells become null so callers
				// can use ordinary null checks.
				dictionary.Add(column.ColumnName, row[column.ColumnName] == DBNull.Value ? null : row[column.ColumnName]);
			}
			return dictionary;
		}

		/// <summary>
		/// Columns are skipped when they are auto-increment, read-only or computed (non-empty
		/// Expression), because the row would refuse assignment to them. Columns with no matching
		/// key keep their current value, so a partial dictionary makes a partial update.
		/// </summary>
		public static void UpdateFromDict(this DataRow row, IDictionary<string, object> obj)
		{
			foreach (DataColumn column in row.Table.Columns)
			{
				if (!column.AutoIncrement && !column.ReadOnly && string.IsNullOrEmpty(column.Expression) && obj.ContainsKey(column.ColumnName))
				{
					row[column.ColumnName] = obj[column.ColumnName];
				}
			}
		}

		/// <summary>
		/// Runs lazily, building one new ExpandoObject per row only as the result is enumerated. A
		/// null table yields an empty sequence.
		/// </summary>
		public static IEnumerable<IDictionary<string, object>> ToObjectList(this DataTable table)
		{
			if (table == null)
				yield break;
			foreach (DataRow row in table.Rows)
			{
				IDictionary<string, object> dyObj = new ExpandoObject();
				foreach (DataColumn cl in table.Columns)
				{
					var val = row[cl.ColumnName];
					// DBNull is turned into null, the same rule ToDict uses.
					dyObj[cl.ColumnName] = Convert.IsDBNull(val) ? null : val;
				}

				yield return dyObj;
			}
		}

		/// <summary>
		/// Compares with boxed Equals, so with no values given the result is false.
		/// </summary>
		public static bool IsAny<T>(this T value, params T[] values) where T : Enum
		{
			foreach (T t in values)
			{
				if (t.Equals(value))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Looks up the enum member by name and returns its DisplayAttribute name, falling back to
		/// the plain name when there is no attribute.
		/// </summary>
		public static string GetEnumDisplayName(this Enum enumValue)
		{
			try
			{
				return (enumValue.GetType().GetMember(enumValue.ToString()).First().GetCustomAttribute(typeof(DisplayAttribute)) as DisplayAttribute)?.GetName() ?? enumValue.ToString();
			}
			catch (Exception)
			{
				return $"{enumValue}";
			}
		}

		public static T GetAttributeOfType<T>(this Enum enumVal) where T : Attribute
		{
			// Takes the first attribute of type T declared directly on the member, ignoring
			// inherited attributes.
			object[] customAttributes = enumVal.GetType().GetMember(enumVal.ToString())[0].GetCustomAttributes(typeof(T), inherit: false);
			if (customAttributes.Length == 0)
			{
				return null;
			}
			return (T)customAttributes[0];
		}

		/// <summary>
		/// Steps to the following value in Enum.GetValues order. For an enum {A, B, C}, B gives C,
		/// C gives A, and C with stopOnEnd true stays C.
		/// </summary>
		public static T Next<T>(this T src, bool stopOnEnd = false) where T : struct
		{
			if (!typeof(T).IsEnum)
			{
				throw new ArgumentException($"Argument {typeof(T).FullName} is not an Enum");
			}
			T[] values = (T[])Enum.GetValues(src.GetType());
			// A value that is not defined gives an IndexOf of -1, so nextIndex is 0 and the first
			// value is returned.
			int nextIndex = Array.IndexOf(values, src) + 1;
			if (values.Length != nextIndex)
			{
				return values[nextIndex];
			}
			if (!stopOnEnd)
			{
				return values[0];
			}
			return src;
		}

		/// <summary>
		/// Mirrors Next. For {A, B, C}, A gives C, or stays A when stopAtBegin is true.
		/// </summary>
		public static T Prev<T>(this T src, bool stopAtBegin = false) where T : struct
		{
			if (!typeof(T).IsEnum)
			{
				throw new ArgumentException($"Argument {typeof(T).FullName} is not an Enum");
			}
			T[] values = (T[])Enum.GetValues(src.GetType());
			// An undefined value gives -2 here, so it is handled like the first value: it wraps to
			// the last value or stays unchanged.
			int prevIndex = Array.IndexOf(values, src) - 1;
			if (prevIndex >= 0)
			{
				return values[prevIndex];
			}
			if (!stopAtBegin)
			{
				return values[values.Length - 1];
			}
			return src;
		}

		public static TValue GetValueOrDefault<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, TValue defaultValue)
		{
			if (!dictionary.TryGetValue(key, out var value))
			{
				return defaultValue;
			}
			return value;
		}

		/// <summary>
		/// The provider runs only when the key is missing, so a costly default is built only when
		/// needed.
		/// </summary>
		public static TValue GetValueOrDefault<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, Func<TValue> defaultValueProvider)
		{
			if (!dictionary.TryGetValue(key, out var value))
			{
				return defaultValueProvider();
			}
			return value;
		}

		/// <summary>
		/// NameValueCollection joins repeated keys into one comma-separated string, so each key
		/// appears once in the result.
		/// </summary>
		public static IDictionary<string, object> NameValueCollectionToDict(this System.Collections.Specialized.NameValueCollection collection)
		{
			Dictionary<string, object> dictionary = new Dictionary<string, object>();
			string[] allKeys = collection.AllKeys;
			foreach (string key in allKeys)
			{
				dictionary.Add(key, collection[key]);
			}
			return dictionary;
		}

		/// <summary>
		/// A dictionary input is copied into a new dictionary, a NameValueCollection or JObject is
		/// converted, and any other object has its public properties read by reflection. A null
		/// input gives an empty dictionary.
		/// </summary>
		public static IDictionary<string, object> ToDictionary(this object anonymousObject)
		{
			if (anonymousObject == null)
			{
				return new Dictionary<string, object>();
			}
			if (anonymousObject is IDictionary<string, object> source)
			{
				return source.ToDictionary((KeyValuePair<string, object> x) => x.Key, (KeyValuePair<string, object> x) => x.Value);
			}
			if (anonymousObject is System.Collections.Specialized.NameValueCollection collection)
			{
				return collection.NameValueCollectionToDict();
			}
			if (anonymousObject is JObject jObject)
			{
				return jObject.ToObject<Dictionary<string, object>>();
			}
			// Only public properties are read, and each getter runs once to fill the value.
			return anonymousObject.GetType().GetProperties().ToDictionary((PropertyInfo x) => x.Name, (PropertyInfo x) => x.GetValue(anonymousObject, null));
		}

		/// <summary>
		/// When overwriteExistingKeys is false, keys already in targetDict keep their value, and
		/// only keys they do not share are added.
		/// </summary>
		public static void MergeFrom(this IDictionary<string, object> targetDict, IDictionary<string, object> fromDict, bool overwriteExistingKeys = true)
		{
			if (overwriteExistingKeys)
			{
				foreach (var keyValuePair in fromDict)
				{
					targetDict[keyValuePair.Key] = keyValuePair.Value;
				}

				return;
			}
			foreach (KeyValuePair<string, object> keyValuePair in fromDict)
			{
				if (!targetDict.ContainsKey(keyValuePair.Key))
				{
					targetDict[keyValuePair.Key] = keyValuePair.Value;
				}
			}
		}

		/// <summary>
		/// Keys and values are both escaped, and a null value becomes an empty value. For example,
		/// {"a b": "1&amp;2", "c": null} gives "a%20b=1%262&amp;c=". Pairs appear in the
		/// dictionary's enumeration order.
		/// </summary>
		public static string ToQueryString<T>(this IDictionary<string, T> dict)
		{
			StringBuilder stringBuilder = new StringBuilder();
			// count only decides whether an '&' goes before the pair, so no separator leads or
			// trails.
			int count = 0;
			foreach (KeyValuePair<string, T> item in dict)
			{
				if (count > 0)
				{
					stringBuilder.Append("&");
				}
				stringBuilder.Append(Uri.EscapeDataString(item.Key));
				stringBuilder.Append("=");
				stringBuilder.Append(Uri.EscapeDataString(item.Value?.ToString() ?? ""));
				count++;
			}
			return stringBuilder.ToString();
		}

		/// <summary>
		/// Same output as the other overload, except that escaping of keys and values can each be
		/// turned off when the text is already encoded.
		/// </summary>
		public static string ToQueryString<T>(this IDictionary<string, T> dict, bool encodeKey, bool encodeValue)
		{
			StringBuilder stringBuilder = new StringBuilder();
			int count = 0;
			foreach (KeyValuePair<string, T> item in dict)
			{
				if (count > 0)
				{
					stringBuilder.Append("&");
				}
				stringBuilder.Append(encodeKey ? Uri.EscapeDataString(item.Key) : item.Key);
				stringBuilder.Append("=");
				string value = item.Value?.ToString() ?? "";
				stringBuilder.Append(encodeValue ? Uri.EscapeDataString(value) : value);
				count++;
			}
			return stringBuilder.ToString();
		}

		public static IDictionary<string, object> QueryStringToDict(this string queryString)
		{
			// Input with no '=' at all, such as "abc", parses to a single entry with a null key
			// and is rejected. An empty string parses to no entries and gives an empty dictionary.
			System.Collections.Specialized.NameValueCollection nameValueCollection = HttpUtility.ParseQueryString(queryString);
			if (nameValueCollection.Count == 1 && nameValueCollection.Keys[0] == null)
			{
				throw new InvalidDataException("不是合法的查询字符串。");
			}
			Dictionary<string, object> dictionary = new Dictionary<string, object>();
			string[] allKeys = nameValueCollection.AllKeys;
			foreach (string key in allKeys)
			{
				// Text without '=' beside real pairs, e.g. "abc" in "a=1&abc", has no name and is
				// skipped.
				if (key == null)
				{
					continue;
				}
				dictionary.Add(key, nameValueCollection[key]);
			}
			return dictionary;
		}

		/// <summary>
		/// Copies into a dictionary keyed by ordinal case-insensitive comparison; the copy throws
		/// if two keys differ only in case. Null gives null.
		/// </summary>
		public static IDictionary<string, T> ToIgnoreCase<T>(this IDictionary<string, T> dict)
		{
			if (dict == null)
			{
				return null;
			}
			return new Dictionary<string, T>(dict, StringComparer.OrdinalIgnoreCase);
		}

		/// <summary>
		/// Chooses a relative text from the age: over 30 days gives a date, over one day gives days
		/// and hours, over one hour gives hours and minutes, over one minute gives minutes. For
		/// example, 26 hours ago gives "1天2小时前". A time in the future gives a negative span and
		/// falls through to "刚刚".
		/// </summary>
		public static string ToFriendlyString(this DateTime datetime)
		{
			TimeSpan timeSpan = DateTime.Now - datetime;
			if (timeSpan.TotalDays > 30.0)
			{
				// Only a UTC value is converted; Local and Unspecified values are shown as they are.
				return (datetime.Kind == DateTimeKind.Utc ? datetime.ToLocalTime() : datetime).ToString("yyyy-MM-dd HH:mm");
			}
			if (timeSpan.TotalDays > 1.0)
			{
				// Days and Hours are the whole-number parts of the span, not totals.
				return $"{timeSpan.Days}天{timeSpan.Hours}小时前";
			}
			if (timeSpan.TotalHours > 1.0)
			{
				return $"{timeSpan.Hours}小时{timeSpan.Minutes}分钟前";
			}
			if (timeSpan.TotalMinutes > 1.0)
			{
				return (int)timeSpan.TotalMinutes + "分钟前";
			}
			return "刚刚";
		}

		/// <summary>
		/// DateTimeOffset reads Utc values with zero offset and Local or Unspecified values with
		/// the local offset, so the Kind of the input decides the result.
		/// </summary>
		public static long ToUnixTimeSeconds(this DateTime dateTime)
		{
			return new DateTimeOffset(dateTime).ToUnixTimeSeconds();
		}

		public static long ToUnixTimeMilliseconds(this DateTime dateTime)
		{
			return new DateTimeOffset(dateTime).ToUnixTimeMilliseconds();
		}

		public static bool IsChinese(this Char ch)
		{
			// The range U+4E00 to U+9FFF is the CJK Unified Ideographs block; characters outside
			// that block, including its extensions, give false.
			return ch >= '一' && ch <= '\u9fff';
		}

		/// <summary>
		/// Any default value is replaced, so 0.Or(5) gives 5 and a null reference gives
		/// defaultValue. String arguments bind to the string overload below, which also treats ""
		/// as missing.
		/// </summary>
		public static T Or<T>(this T value, T defaultValue)
		{
			if (!EqualityComparer<T>.Default.Equals(value, default(T)))
			{
				return value;
			}
			return defaultValue;
		}

		public static T Or<T>(this T value, Func<T> valueGenerator)
		{
			if (!EqualityComparer<T>.Default.Equals(value, default(T)))
			{
				return value;
			}
			return valueGenerator();
		}

		public static bool IsDefault<T>(this T value) where T : struct
		{
			return value.Equals(default(T));
		}

		/// <summary>
		/// Null or empty strings sort after non-empty ones. When both are empty or both have text,
		/// the native logical comparison decides, which compares runs of digits by their numeric
		/// value, so "file2" comes before "file10".
		/// </summary>
		internal static int StrCmpLogical(string s1, string s2)
		{
			if (string.IsNullOrEmpty(s1) && !string.IsNullOrEmpty(s2))
			{
				return 1;
			}
			if (string.IsNullOrEmpty(s2) && !string.IsNullOrEmpty(s1))
			{
				return -1;
			}
			return SafeNativeMethods.StrCmpLogicalW(s1, s2);
		}

		public static List<string> OrderByLogical(this IList<string> strList, bool sortAsc = true)
		{
			// Descending order negates the comparison result rather than reversing the sorted
			// list.
			return SortExtensions.OrderBy(strList, new Comparison<string>((s1, s2) => sortAsc ? StrCmpLogical(s1, s2) : (-1 * StrCmpLogical(s1, s2)))).ToList();
		}

		public static void AddMulti<T>(this IList<T> list, params T[] additions)
		{
			foreach (T item in additions)
			{
				list.Add(item);
			}
		}

		public static void AddRange<T>(this IList<T> list, IEnumerable<T> items)
		{
			if (list == null)
			{
				throw new ArgumentNullException("list");
			}
			if (items == null)
			{
				throw new ArgumentNullException("items");
			}
			// A concrete List<T> uses its own AddRange; other IList implementations get one Add
			// per item.
			if (list is List<T> concreteList)
			{
				concreteList.AddRange(items);
				return;
			}
			foreach (T item in items)
			{
				list.Add(item);
			}
		}

		public static IEnumerable<T> TakeLast<T>(this IEnumerable<T> source, int n)
		{
			if (source == null)
			{
				throw new ArgumentNullException("source");
			}
			if (n < 0)
			{
				throw new ArgumentOutOfRangeException("n", "n must be greater than or equal to 0");
			}
			// Counts the source once and then skips all but the last n items, so the source is
			// enumerated twice. With n larger than the count, Math.Max gives 0 and everything is
			// returned.
			return source.Skip(Math.Max(0, source.Count() - n));
		}

		/// <summary>
		/// A null object gives "" rather than "null".
		/// </summary>
		public static string ToJson(this object obj, bool indent = false, bool ignoreNull = false, bool camelCase = false)
		{
			if (obj == null)
			{
				return "";
			}
			Formatting formatting = (indent ? Formatting.Indented : Formatting.None);
			// Settings are built only when ignoreNull or camelCase is set; otherwise null is
			// passed and JsonConvert uses its defaults, so reference loops are ignored only when
			// one of the two flags is set.
			JsonSerializerSettings settings = ((ignoreNull || camelCase) ? new JsonSerializerSettings
			{
				NullValueHandling = (ignoreNull ? NullValueHandling.Ignore : NullValueHandling.Include),
				ContractResolver = (camelCase ? new CamelCasePropertyNamesContractResolver() : new DefaultContractResolver()),
				ReferenceLoopHandling = ReferenceLoopHandling.Ignore
			} : null);
			return JsonConvert.SerializeObject(obj, formatting, settings);
		}

		/// <summary>
		/// One shared instance reused by every ToCamelCaseJson call; mutating it changes all later
		/// calls.
		/// </summary>
		private static JsonSerializerSettings _camelCaseIgnoreNullSettings = new JsonSerializerSettings
		{
			NullValueHandling = NullValueHandling.Ignore,
			ContractResolver = new CamelCasePropertyNamesContractResolver(),
			ReferenceLoopHandling = ReferenceLoopHandling.Ignore
		};

		public static string ToCamelCaseJson(this object obj)
		{
			if (obj == null)
			{
				return string.Empty;
			}
			return JsonConvert.SerializeObject(obj, _camelCaseIgnoreNullSettings);
		}

		/// <summary>
		/// Matches generic, non-public types whose name contains "AnonymousType" and starts with
		/// "&lt;&gt;" or "VB$".
		/// </summary>
		public static bool IsAnonymousType(this object instance)
		{
			if (instance == null)
			{
				return false;
			}
			Type type = instance.GetType();
			if (type.IsGenericType && type.Name.Contains("AnonymousType") && (type.Name.StartsWith("<>") || type.Name.StartsWith("VB$")) && type.Attributes.HasFlag(TypeAttributes.NotPublic))
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// refObj is used only so T can be inferred from a sample value, for example an anonymous
		/// type that cannot be named. The cast throws when obj is not a T.
		/// </summary>
		public static T CastTo<T>(this object obj, T refObj)
		{
			return (T)obj;
		}

        [CanBeNull]
        private static ImageFormat GetImageFormatFromString(string ext)
        {
	        if (string.IsNullOrEmpty(ext))
	        {
		        return null;
	        }

	        // The comparison ignores case, but the extension must not have a leading dot: "JPG"
	        // gives Jpeg, while ".png" or "tif" gives null.
	        switch (ext.ToLower())
	        {
		        case "png":
			        return ImageFormat.Png;
		        case "jpg":
		        case "jpeg":
			        return ImageFormat.Jpeg;
		        case "bmp":
			        return ImageFormat.Bmp;
		        case "ico":
			        return ImageFormat.Icon;
		        case "tiff":
			        return ImageFormat.Tiff;
		        case "gif":
			        return ImageFormat.Gif;
		        case "wmf":
			        return ImageFormat.Wmf;
	        }

	        return null;
        }


		/// <summary>
		/// A null format falls back to PNG. With addHeader true the result is a data URI such as
		/// "data:image/png;base64,...", built from the lowercased format name. A null image saves
		/// nothing, so only the header or an empty string is returned.
		/// </summary>
		public static string ToBase64String(this Image image, ImageFormat format = null, bool addHeader = false)
		{
			string header = string.Empty;
			using (MemoryStream memoryStream = new MemoryStream())
			{
				if (format == null)
				{
					format = ImageFormat.Png;
				}
				image?.Save(memoryStream, format);
				if (addHeader)
				{
					header = "data:image/" + format.ToString().ToLower() + ";base64,";
				}
				return string.IsNullOrEmpty(header) ? Convert.ToBase64String(memoryStream.ToArray()) : (header + Convert.ToBase64String(memoryStream.ToArray()));
			}
		}

		/// <summary>
		/// An unknown or empty extension maps to null, which the other overload turns into PNG.
		/// </summary>
		public static string ToBase64String(this Image image, string format = null, bool addHeader = false)
		{
			return image.ToBase64String(GetImageFormatFromString(format), addHeader);
		}

		/// <summary>
		/// The caller owns and must dispose the returned stream. Position is reset to 0 so readers
		/// start at the first byte rather than at the end the save left.
		/// </summary>
		public static Stream ToStream(this Image image, ImageFormat format)
		{
			MemoryStream memoryStream = new MemoryStream();
			image.Save(memoryStream, format);
			memoryStream.Position = 0L;
			return memoryStream;
		}

		/// <summary>
		/// Returns the built-in ImageFormat instance equal to RawFormat, or null when the image's
		/// raw format matches none of them.
		/// </summary>
		public static ImageFormat GetImageFormat(this Image img)
		{
			if (img.RawFormat.Equals(ImageFormat.Jpeg))
			{
				return ImageFormat.Jpeg;
			}
			if (img.RawFormat.Equals(ImageFormat.Bmp))
			{
				return ImageFormat.Bmp;
			}
			if (img.RawFormat.Equals(ImageFormat.Png))
			{
				return ImageFormat.Png;
			}
			if (img.RawFormat.Equals(ImageFormat.Emf))
			{
				return ImageFormat.Emf;
			}
			if (img.RawFormat.Equals(ImageFormat.Exif))
			{
				return ImageFormat.Exif;
			}
			if (img.RawFormat.Equals(ImageFormat.Gif))
			{
				return ImageFormat.Gif;
			}
			if (img.RawFormat.Equals(ImageFormat.Icon))
			{
				return ImageFormat.Icon;
			}
			if (img.RawFormat.Equals(ImageFormat.MemoryBmp))
			{
				return ImageFormat.MemoryBmp;
			}
			if (img.RawFormat.Equals(ImageFormat.Tiff))
			{
				return ImageFormat.Tiff;
			}
			if (img.RawFormat.Equals(ImageFormat.Wmf))
			{
				return ImageFormat.Wmf;
			}
			return null;
		}

		/// <summary>
		/// Turns full-width characters into half-width ones. The ideographic space U+3000 becomes
		/// an ASCII space, and U+FF01 to U+FF5E move down by 65248 (0xFEE0), so 'Ａ' (U+FF21)
		/// becomes 'A' (U+0041).
		/// </summary>
		public static string ToDBC(this string input)
		{
			char[] array = input.ToCharArray();
			for (int i = 0; i < array.Length; i++)
			{
				if (array[i] == '\u3000')
				{
					array[i] = ' ';
				}
				else if (array[i] > '\uff00' && array[i] < '\uff5f')
				{
					array[i] = (char)(array[i] - 65248);
				}
			}
			return new string(array);
		}

		public static string UrlEncode(this string value)
		{
			return value.EscapeUriDataString();
		}

		public static string EscapeUriDataString(this string value)
		{
			if (string.IsNullOrEmpty(value))
			{
				return string.Empty;
			}
			// Shorter strings are escaped in one call. Longer ones are escaped in pieces of
			// chunkLength characters, and the escaped pieces are appended in order.
			if (value.Length < 65519)
			{
				return Uri.EscapeDataString(value);
			}
			int chunkLength = 65519;
			int fullChunkCount = value.Length / chunkLength;
			StringBuilder stringBuilder = new StringBuilder((int)(value.Length * 1.2));
			// For 140000 characters, fullChunkCount is 2: chunks cover 0 to 65518 and 65519 to
			// 131037, and the last pass takes the remaining 8962 characters.
			for (int i = 0; i <= fullChunkCount; i++)
			{
				if (i < fullChunkCount)
				{
					stringBuilder.Append(Uri.EscapeDataString(value.Substring(chunkLength * i, chunkLength)));
				}
				else
				{
					stringBuilder.Append(Uri.EscapeDataString(value.Substring(chunkLength * i)));
				}
			}
			return stringBuilder.ToString();
		}

		/// <summary>
		/// Null or empty input gives an empty string instead of a null result.
		/// </summary>
		public static string UnescapeDataString(this string value)
		{
			if (string.IsNullOrEmpty(value))
			{
				return string.Empty;
			}
			return Uri.UnescapeDataString(value);
		}

		public static string EscapeUriString(this string value)
		{
			if (string.IsNullOrEmpty(value))
			{
				return string.Empty;
			}
			return Uri.EscapeUriString(value);
		}

		/// <summary>
		/// Checks only the character set (letters, digits, '+', '/', '='), not the length or where
		/// the padding sits, so a true result does not guarantee that decoding succeeds.
		/// </summary>
		public static bool IsBase64(this string base64String)
		{
			if (string.IsNullOrEmpty(base64String))
			{
				return false;
			}
			return base64String.All((char c) => char.IsLetterOrDigit(c) || c == '+' || c == '/' || c == '=');
		}

		/// <summary>
		/// Only checks that the trimmed text is wrapped in matching braces or brackets; "{abc}"
		/// passes even though it does not parse.
		/// </summary>
		public static bool IsPossibleJson(this string text)
		{
			if (string.IsNullOrWhiteSpace(text))
			{
				return false;
			}
			string value = text.Trim();
			if (!(value.StartsWith("{") && value.EndsWith("}")) && (!value.StartsWith("[") || !value.EndsWith("]")))
			{
				return false;
			}
			return true;
		}

		[Obsolete("请使用JoinToString方法")]
		public static string MergeToString(this ICollection<string> strArray, string splitter = "\r\n")
		{
			if (strArray == null)
			{
				return string.Empty;
			}
			return string.Join(splitter, strArray);
		}

		/// <summary>
		/// Joins the ToString of each value with CRLF by default; a null sequence gives an empty
		/// string.
		/// </summary>
		public static string JoinToString<T>(this IEnumerable<T> values, string splitter = "\r\n")
		{
			if (values == null)
			{
				return string.Empty;
			}
			return string.Join(splitter, values);
		}

		/// <summary>
		/// Uses string.Contains, which is ordinal and case-sensitive; empty value gives false.
		/// </summary>
		public static bool ContainsAny(this string value, params string[] patterns)
		{
			if (string.IsNullOrEmpty(value))
			{
				return false;
			}
			return patterns.Any(value.Contains);
		}

		public static bool HasLineStartWith(this string value, string line)
		{
			if (string.IsNullOrEmpty(value))
			{
				return false;
			}
			// Looking for "\n" + line also covers CRLF text, because the line still follows the
			// '\n'.
			return value.StartsWith(line) || value.Contains("\n" + line);
		}

		public static string GetLineStartWith(this string value, string line)
		{
			if (string.IsNullOrEmpty(value))
			{
				return null;
			}
			// Empty lines are dropped, and the first line with the prefix is returned, or null if
			// none has it.
			string[] lines = value.Split(new string[3] { "\r\n", "\n", "\r" }, StringSplitOptions.RemoveEmptyEntries);
			foreach (string text in lines)
			{
				if (text.StartsWith(line))
				{
					return text;
				}
			}
			return null;
		}

		public static bool ConvertToBoolean(this string text)
		{
			// The text is lowercased before matching, so "TRUE" and "Yes" give true; anything
			// else, such as "2", gives false.
			if (new string[8] { "1", "yes", "ok", "true", "t", "是", "y", "真" }.Contains(text.ToLower()))
			{
				return true;
			}
			return false;
		}

		public static string[] SplitToList(this string str, params char[] splitter)
		{
			return str.SplitToList(removeEmptyEntries: true, splitter);
		}

		/// <summary>
		/// With no separators given, splits on CRLF or LF line breaks. For example, "a,,b" split on
		/// ',' gives ["a", "b"] when empty entries are removed.
		/// </summary>
		public static string[] SplitToList(this string str, bool removeEmptyEntries, params char[] splitter)
		{
			if (string.IsNullOrEmpty(str))
			{
				return Array.Empty<string>();
			}
			StringSplitOptions options = (removeEmptyEntries ? StringSplitOptions.RemoveEmptyEntries : StringSplitOptions.None);
			if (!splitter.HasData())
			{
				return str.Split(new string[2] { "\r\n", "\n" }, options);
			}
			return str.Split(splitter, options);
		}

		/// <summary>
		/// The first separator is required and the rest are optional; all of them are passed to one
		/// Split call.
		/// </summary>
		public static string[] SplitToList(this string str, bool removeEmptyEntries, string splitter, params string[] moreSplitters)
		{
			if (string.IsNullOrEmpty(str))
			{
				return Array.Empty<string>();
			}
			List<string> list = new List<string>(moreSplitters.Length + 1);
			list.Add(splitter);
			list.AddRange(moreSplitters);
			return str.Split(list.ToArray(), removeEmptyEntries ? StringSplitOptions.RemoveEmptyEntries : StringSplitOptions.None);
		}

		public static string[] SplitToList(this string str, string splitter, params string[] moreSplitters)
		{
			return str.SplitToList(removeEmptyEntries: true, splitter, moreSplitters);
		}

		/// <summary>
		/// Unlike SplitToList, empty input gives null instead of an empty array.
		/// </summary>
		public static string[] SplitToListOrNull(this string str, params char[] splitter)
		{
			if (string.IsNullOrEmpty(str))
			{
				return null;
			}
			return str.SplitToList(splitter);
		}

		/// <summary>
		/// The result never exceeds length characters, counting the "...": a 12-character value
		/// with length 10 keeps 7 characters and adds "...". Values that already fit are returned
		/// unchanged.
		/// </summary>
		public static string ToShortString(this string value, int length)
		{
			if (length < 3)
			{
				throw new InvalidDataException("Length 需要大于3");
			}
			if (string.IsNullOrEmpty(value) || value.Length <= length)
			{
				return value;
			}
			return value.Substring(0, length - 3) + "...";
		}

		/// <summary>
		/// HttpUtility.UrlDecode also turns '+' into a space, which UnescapeDataString does not.
		/// </summary>
		public static string UrlDecode(this string value)
		{
			if (string.IsNullOrEmpty(value))
			{
				return string.Empty;
			}
			return HttpUtility.UrlDecode(value);
		}

		public static string Or(this string value, string defaultValue)
		{
			if (!string.IsNullOrEmpty(value))
			{
				return value;
			}
			return defaultValue;
		}

		public static string OrNull(this string value)
		{
			if (!string.IsNullOrEmpty(value))
			{
				return value;
			}
			return null;
		}

		/// <summary>
		/// The generator runs only for null or empty values.
		/// </summary>
		public static string Or(this string value, Func<string> valueGenerator)
		{
			if (!string.IsNullOrEmpty(value))
			{
				return value;
			}
			return valueGenerator();
		}

		public static string HtmlEncode(this string value)
		{
			return HttpUtility.HtmlEncode(value);
		}

		public static string HtmlDecode(this string value)
		{
			return HttpUtility.HtmlDecode(value);
		}

		public static string EncodeToBase64String(this string value)
		{
			if (string.IsNullOrEmpty(value))
			{
				return "";
			}
			return Convert.ToBase64String(Encoding.UTF8.GetBytes(value));
		}

		/// <summary>
		/// Missing '=' padding is added first, so a length of 6 gets two '=' to reach a multiple of
		/// 4. Bytes are read as UTF-8, and a decode failure is rethrown as a FormatException with
		/// the original as inner exception.
		/// </summary>
		public static string DecodeBase64String(this string base64EncodedData)
		{
			if (string.IsNullOrEmpty(base64EncodedData))
			{
				return "";
			}
			int remainder = base64EncodedData.Length % 4;
			if (remainder > 0)
			{
				base64EncodedData += new string('=', 4 - remainder);
			}
			try
			{
				byte[] bytes = Convert.FromBase64String(base64EncodedData);
				return Encoding.UTF8.GetString(bytes);
			}
			catch (FormatException ex)
			{
				throw new FormatException("Base64解码失败。" + ex.Message, ex);
			}
		}

		/// <summary>
		/// Counts '\n' plus one, so "a\nb" gives 2, CRLF counts once, and empty or null text still
		/// counts as one line.
		/// </summary>
		public static int GetLineCount(this string value)
		{
			if (string.IsNullOrEmpty(value))
			{
				return 1;
			}
			int lineCount = 1;
			foreach (char c in value)
			{
				if (c == '\n')
				{
					lineCount++;
				}
			}
			return lineCount;
		}

		/// <summary>
		/// string.Equals treats two nulls as equal, so a null value matches a null entry in others.
		/// </summary>
		public static bool EqualsAny(this string value, bool ignoreCase, params string[] others)
		{
			return others.Any((string x) => string.Equals(x, value, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal));
		}

		public static bool StartsWithAny(this string value, bool ignoreCase, params string[] others)
		{
			if (string.IsNullOrEmpty(value))
			{
				return false;
			}
			return others.Any((string x) => value.StartsWith(x, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal));
		}

		public static bool EndsWithAny(this string value, bool ignoreCase, params string[] others)
		{
			return others.Any((string x) => value.EndsWith(x, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal));
		}

		public static T JsonToObject<T>(this string jsonString)
		{
			return JsonConvert.DeserializeObject<T>(jsonString);
		}

		public static object JsonToObject(this string jsonString, Type type, JsonSerializerSettings settings = null)
		{
			return JsonConvert.DeserializeObject(jsonString, type, settings);
		}

		/// <summary>
		/// "12.5%" gives 0.125. Parsing uses the current culture's number format and throws on text
		/// that does not parse.
		/// </summary>
		public static double PercentToDouble(this string percentStr)
		{
			return double.Parse(percentStr.Replace("%", "").Trim()) / 100.0;
		}

		/// <summary>
		/// A negative maxLength counts back from the end, and a negative start counts from the end.
		/// Counts are in text elements, so combined characters are never split. For "abcdef", start
		/// 1 with maxLength -2 gives 6 - 1 - 2 = 3 and "bcd"; start -2 with maxLength 0 gives start
		/// 4 and "ef".
		/// </summary>
		public static string SubStringByTextElements(this string data, int start, int maxLength)
		{
			if (string.IsNullOrEmpty(data))
			{
				return "";
			}
			StringInfo stringInfo = new StringInfo(data);
			int lengthInTextElements = stringInfo.LengthInTextElements;
			if (maxLength < 0)
			{
				maxLength = lengthInTextElements - start + maxLength;
				if (maxLength < 0)
				{
					throw new InvalidOperationException($"字符串长度不够截取。总长度{data.Length}，开始{start}，截取长度{maxLength}");
				}
			}
			if (start < 0)
			{
				start = lengthInTextElements + start;
			}
			if (start < 0)
			{
				start = 0;
			}
			if (start == 0 && maxLength > lengthInTextElements)
			{
				return data;
			}
			if (start > lengthInTextElements - 1)
			{
				return "";
			}
			// A maxLength of 0 (or one already resolved to 0) means "to the end".
			if (maxLength < 1)
			{
				return stringInfo.SubstringByTextElements(start);
			}
			int length = maxLength;
			if (length > lengthInTextElements - start)
			{
				length = lengthInTextElements - start;
			}
			return stringInfo.SubstringByTextElements(start, length);
		}

		/// <summary>
		/// The reverse of ToDBC: a space becomes U+3000 and every other character below U+007F
		/// moves up by 65248, so 'A' becomes 'Ａ'.
		/// </summary>
		public static string ToSBC(this string input)
		{
			char[] array = input.ToCharArray();
			for (int i = 0; i < array.Length; i++)
			{
				if (array[i] == ' ')
				{
					array[i] = '\u3000';
				}
				else if (array[i] < '\u007f')
				{
					array[i] = (char)(array[i] + 65248);
				}
			}
			return new string(array);
		}

		/// <summary>
		/// Any failure, including text that does not parse or a number out of int range such as
		/// "99999999999", gives 0, so 0 cannot be told apart from an error.
		/// </summary>
		public static int TryConvertToInt(this string value)
		{
			if (string.IsNullOrEmpty(value))
			{
				return 0;
			}
			if (int.TryParse(value, out var result))
			{
				return result;
			}
			return 0;
		}

		public static bool EndsWithAny(this string str, StringComparison compre, params string[] ends)
		{
			return ends.Any((string x) => str.EndsWith(x, compre));
		}

		public static bool IsNullOrEmpty(this string str)
		{
			return string.IsNullOrEmpty(str);
		}

		public static bool IsNullOrWhiteSpace(this string str)
		{
			return string.IsNullOrWhiteSpace(str);
		}

		/// <summary>
		/// Regex.Unescape turns escapes such as "\\n" into the real characters. Null, empty or
		/// whitespace-only text is returned as it is.
		/// </summary>
		public static string Unescape(this string str)
		{
			if (string.IsNullOrWhiteSpace(str))
			{
				return str;
			}
			return Regex.Unescape(str);
		}

		/// <summary>
		/// Escapes quotes, backslashes and control characters into C-style sequences; other
		/// characters, including non-ASCII text, are copied as they are.
		/// </summary>
		public static string Ecape(this string str)
		{
			if (string.IsNullOrWhiteSpace(str))
			{
				return str;
			}
			StringBuilder stringBuilder = new StringBuilder(str.Length + 2);
			foreach (char c in str)
			{
				switch (c)
				{
				case '"':
					stringBuilder.Append("\\\"");
					continue;
				case '\\':
					stringBuilder.Append("\\\\");
					continue;
				default:
					switch (c)
					{
					case '\0':
						stringBuilder.Append("\\0");
						continue;
					case '\a':
						stringBuilder.Append("\\a");
						continue;
					case '\b':
						stringBuilder.Append("\\b");
						continue;
					case '\f':
						stringBuilder.Append("\\f");
						continue;
					case '\n':
						stringBuilder.Append("\\n");
						continue;
					case '\r':
						stringBuilder.Append("\\r");
						continue;
					case '\t':
						stringBuilder.Append("\\t");
						continue;
					case '\v':
						stringBuilder.Append("\\v");
						continue;
					case '\u0001':
					case '\u0002':
					case '\u0003':
					case '\u0004':
					case '\u0005':
					case '\u0006':
						break;
					default:
						if (c >= ' ' && c <= '~')
						{
							stringBuilder.Append(c);
						}
						else if (Char.GetUnicodeCategory(c) == UnicodeCategory.Control)
						{
							stringBuilder.Append("\\u");
							stringBuilder.Append(((int)c).ToString("x4"));
						}
						else
						{
							stringBuilder.Append(c);
						}
						continue;
					}
					break;
				}
				stringBuilder.Append("\\u");
				stringBuilder.Append(((int)c).ToString("x4"));
			}
			return stringBuilder.ToString();
		}

		public static bool HasCnChar(this string text)
		{
			// What counts as Chinese here is decided by PinyinConverter.IsValidCnChar, not by the
			// IsChinese range above.
			return text.Any((char x) => PinyinConverter.IsValidCnChar(x));
		}

		public static List<string> ExtractUrls(this string inputText)
		{
			List<string> list = new List<string>();
			string pattern = "((http|https|ftp):\\/\\/[\\w\\-_]+(\\.[\\w\\-_]+)+([\\w\\-\\.,@?^=%&:/~\\+#]*[\\w\\-\\@?^=%&/~\\+#])?)";
			foreach (Match item in Regex.Matches(inputText, pattern, RegexOptions.IgnoreCase))
			{
				list.Add(item.Value);
			}
			return list;
		}

		public static string RepeatString(this string text, int n, string seperator = "")
		{
			if (text == null)
			{
				throw new ArgumentNullException("text");
			}
			if (n < 0)
			{
				throw new ArgumentOutOfRangeException("n", "The number of repetitions cannot be less than zero.");
			}
			if (n == 0)
			{
				return string.Empty;
			}
			// The capacity equals the exact result length: "ab" three times with "-" gives
			// (2+1)*2+2 = 8 characters, "ab-ab-ab".
			StringBuilder stringBuilder = new StringBuilder((text.Length + seperator.Length) * (n - 1) + text.Length);
			for (int i = 0; i < n; i++)
			{
				if (i > 0)
				{
					stringBuilder.Append(seperator);
				}
				stringBuilder.Append(text);
			}
			return stringBuilder.ToString();
		}

		public static string ToTitleCase(this string text)
		{
			if (text == null)
			{
				return string.Empty;
			}
			// Uses the current culture's TextInfo, which leaves words written fully in capitals
			// unchanged.
			return CultureInfo.CurrentCulture.TextInfo.ToTitleCase(text);
		}

		public static bool IsAny(this int value, params int[] values)
		{
			foreach (int item in values)
			{
				if (item == value)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Holds the P/Invoke declaration StrCmpLogical depends on; shlwapi.dll exists only on
		/// Windows.
		/// </summary>
		[SuppressUnmanagedCodeSecurity]
		internal static class SafeNativeMethods
		{
			[DllImport("shlwapi.dll", CharSet = CharSet.Unicode)]
			internal static extern int StrCmpLogicalW(string psz1, string psz2);
		}
	}
}
