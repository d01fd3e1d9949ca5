#pragma warning disable 1591

namespace HardwareProgrammer.AndroidBLEProgrammer
{
	/// <summary>
	///  This should not be edited directly because changes will be overwritten if 
	///  the file is regenerated. These method bodies are only a stub at design time 
	///  because the real resource.designer.cs file is generated at compile time. This
	///  is an interface file that allows the IDE to compile against the methods in the
	///  real resource.designer.cs file which is generated and inserted in the obj folder
	///  see the ExtapiGeneratedFile rule in the csharp.mac.targets and the 
	///  csharp.projectitems.targets files
	/// </summary>
        [System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "1.0.0.0")]
	public partial class Resource
	{
            
		static Resource()
		{
			global::Android.Runtime.ResourceIdManager.UpdateIdValues();
		}
				
		public Resource()
		{
		}
		public partial class Attribute
		{
			
			static Attribute()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Attribute()
			{
			}
		}
		
		public partial class String
		{
			
			public static int app_name = 2130837505;
			
			public static int library_name = 2130837504;

			static String()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}

			private String()
			{
			}
		}

	}
}
#pragma warning restore 1591
