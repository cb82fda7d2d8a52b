/*
 * Plain data holders that carry extra context into an action. ActionExtraContextData bundles
 * optional inputs: a captured bitmap and its area, text, a file list, an incoming HTTP request
 * from a WebSocketSharp server, a browser context-menu click, and a window handle.
 * BrowserMenuClickData holds the click and tab details under the lower-camel-case JSON names given
 * by its JsonProperty attributes, and BrowserConnectionInfo describes the browser side of the
 * link.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using WebSocketSharp.Server;

namespace Quicker.Public.Entities
{
	
	
	public class BrowserConnectionInfo
	{
		
		public string BrowserProcName { get; set; }
		
		public int BrowserProcId { get; set; }
		
		public string MessageHostVersion { get; set; }
		
		public string ExtensionVersion { get; set; }
		
		public int ManifestVersion { get; set; }
		
		public string ActiveTabUrl { get; set; }
		
		/// <summary>
		/// Starts at -1 rather than 0, so an unassigned tab index can be told apart from a real tab
		/// index of 0.
		/// </summary>
		public int ActiveTab { get; set; } = -1;
	}

	
	public class BrowserMenuClickData
	{

		/// <summary>
		/// JsonProperty maps the lower-camel-case JSON key onto this property when Newtonsoft reads
		/// or writes the object; properties without it use their own C# name.
		/// </summary>
		[JsonProperty("info")]
		
		public BrowserClickInfo Info { get; set; }
		[JsonProperty("tab")]
		
		public BrowserTabInfo Tab { get; set; }
		
		/// <summary>
		/// Carries no JsonProperty attribute, so Newtonsoft reads and writes it under its C# name
		/// "BrowserInfo", unlike its sibling properties.
		/// </summary>
		public BrowserConnectionInfo BrowserInfo { get; set; }
		
		public class BrowserClickInfo
		{

			[JsonProperty("editable")]
			
			public bool Editable { get; set; }

			[JsonProperty("frameId")]
			
			public int FrameId { get; set; }

			[JsonProperty("frameUrl")]
			
			public string FrameUrl { get; set; }

			[JsonProperty("linkUrl")]
			
			public string LinkUrl { get; set; }

			[JsonProperty("mediaType")]
			
			public string MediaType { get; set; }

			[JsonProperty("menuItemId")]
			
			public string MenuItemId { get; set; }

			[JsonProperty("pageUrl")]
			
			public string PageUrl { get; set; }

			[JsonProperty("parentMenuItemId")]
			
			public string ParentMenuItemId { get; set; }

			[JsonProperty("selectionText")]
			
			public string SelectionText { get; set; }

			[JsonProperty("srcUrl")]
			
			public string SrcUrl { get; set; }
		}

		
		public class MutedInfo
		{
			[JsonProperty("muted")]
			
			public bool Muted { get; set; }
		}

		
		public class BrowserTabInfo
		{
			[JsonProperty("active")]
			
			public bool Active { get; set; }
			[JsonProperty("favIconUrl")]
			
			public string FavIconUrl { get; set; }
			[JsonProperty("groupId")]
			
			public int GroupId { get; set; }
			[JsonProperty("height")]
			
			public int Height { get; set; }
			[JsonProperty("highlighted")]
			
			public bool Highlighted { get; set; }
			[JsonProperty("id")]
			
			public int Id { get; set; }
			[JsonProperty("incognito")]
			
			public bool Incognito { get; set; }
			[JsonProperty("index")]
			
			public int Index { get; set; }
			/// <summary>
			/// Nested object in the JSON, deserialized into the MutedInfo type declared above.
			/// </summary>
			[JsonProperty("mutedInfo")]
			
			public MutedInfo MutedInfo { get; set; }
			[JsonProperty("pinned")]
			
			public bool Pinned { get; set; }
			[JsonProperty("status")]
			
			public string Status { get; set; }
			[JsonProperty("title")]
			
			public string Title { get; set; }
			[JsonProperty("url")]
			
			public string Url { get; set; }
			[JsonProperty("width")]
			
			public int Width { get; set; }
			[JsonProperty("windowId")]
			
			public int WindowId { get; set; }
		}
	}

	/// <summary>
	/// Each property is optional and has its own default: null for the references and for
	/// CaptureArea, and IntPtr.Zero for the window handle.
	/// </summary>
	public class ActionExtraContextData
	{
		
		public Bitmap CaptureImage { get; set; }
		
		/// <summary>
		/// Nullable, so "no area" is distinct from an empty rectangle at the origin.
		/// </summary>
		public Rectangle? CaptureArea { get; set; }
		
		public string Text { get; set; }
		
		public IList<string> Files { get; set; }
		
		/// <summary>
		/// The full event args from the WebSocketSharp HTTP server, exposing the request and
		/// response objects.
		/// </summary>
		public HttpRequestEventArgs HttpRequestEventArgs { get; set; }
		
		public BrowserMenuClickData BrowserMenuClickData { get; set; }
		
		public IntPtr ActiveWindowBeforeSearch { get; set; }
	}
}
