#pragma warning disable 1591

namespace evlaLio.Bluetooth.Android {
	
	
	/// <summary>Resource designer class</summary>
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "1.0.0.0")]
	public class Resource {
		
		/// <summary>
		/// Refreshes the resource ids at runtime, because the ids stored in these fields can differ
		/// from the final packaged values once libraries are merged.
		/// </summary>
		static Resource() {
			global::Android.Runtime.ResourceIdManager.UpdateIdValues();
		}
		
		public Resource() {
		}
		
		/// <summary>
		/// Each nested class runs the same id refresh in its static constructor, so the first read
		/// of any field sees current values.
		/// </summary>
		public class Attribute {
			
			static Attribute() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Attribute() {
			}
		}
		
		public class Dimension {
			
			// aapt resource value: 0x7f040000
			public static int text_margin = 2130968576;
			
			static Dimension() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Dimension() {
			}
		}
		
		public class Id {
			
			// aapt resource value: 0x7f060001
			public static int content = 2131099649;
			
			// aapt resource value: 0x7f060000
			public static int id = 2131099648;
			
			// aapt resource value: 0x7f060002
			public static int list = 2131099650;
			
			static Id() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Id() {
			}
		}
		
		public class Layout {
			
			// aapt resource value: 0x7f020000
			public static int fragment_btperipheral = 2130837504;
			
			// aapt resource value: 0x7f020001
			public static int fragment_btperipheral_list = 2130837505;
			
			static Layout() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Layout() {
			}
		}
		
		public class String {
			
			// aapt resource value: 0x7f030001
			public static int app_name = 2130903041;
			
			// aapt resource value: 0x7f030002
			public static int error_bluetooth_not_supported = 2130903042;
			
			// aapt resource value: 0x7f030000
			public static int library_name = 2130903040;
			
			static String() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private String() {
			}
		}
		
		public class Style {
			
			// aapt resource value: 0x7f050000
			public static int list_item_content_appearance = 2131034112;
			
			// aapt resource value: 0x7f050001
			public static int list_item_title_appearance = 2131034113;
			
			static Style() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Style() {
			}
		}
	}
}
#pragma warning restore 1591
