#pragma warning disable 1591

namespace evlaLio.Audiology.Android {
	
	
	// Aliasing type for Xamarin.Android.Build.Tasks.ResourceDesignerAttribute, which resides in an external assembly.
	// This, along with having no namespace (and an odd name to avoid conflicting with the generated class above) allows 
	// the designer to generate constants in Resource.Designer.cs without needing to include fully qualified names. 
	using ResourceDesignerAttribute = global::Android.Runtime.ResourceDesignerAttribute;
	
	[System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "1.0.0.0")]
	public class Resource {
		
		static Resource() {
			global::Android.Runtime.ResourceIdManager.UpdateIdValues();
		}
		
		public class String {
			
			// aapt resource value: 0x7f020001
			public static int app_name = 2130837505;
			
			// aapt resource value: 0x7f020000
			public static int library_name = 2130837504;
			
			static String() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private String() {
			}
		}
		
		public class Attribute {
			
			static Attribute() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Attribute() {
			}
		}
	}
}
#pragma warning restore 1591
