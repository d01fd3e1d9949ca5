#pragma warning disable 1591

namespace evlaLio.Common.Android {
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "1.0.0.0")]
	public partial class Resource {
		
		static Resource() {
			global::Android.Runtime.ResourceIdManager.UpdateIdValues();
		}
		
		public Resource() {
		}
		

		
		public partial class Attribute {
			
			// aapt resource value: 0x7f010003
			public static int buttonSize = 2130771971;
			
			// aapt resource value: 0x7f010002
			public static int circleCrop = 2130771970;
			
			// aapt resource value: 0x7f010004
			public static int colorScheme = 2130771972;
			
			// aapt resource value: 0x7f010001
			public static int imageAspectRatio = 2130771969;
			
			// aapt resource value: 0x7f010000
			public static int imageAspectRatioAdjust = 2130771968;
			
			// aapt resource value: 0x7f010005
			public static int scopeUris = 2130771973;
			
			static Attribute() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Attribute() {
			}
		}
		
		public partial class Color {
			
			// aapt resource value: 0x7f060008
			public static int common_google_signin_btn_text_dark = 2131099656;
			
			// aapt resource value: 0x7f060000
			public static int common_google_signin_btn_text_dark_default = 2131099648;
			
			// aapt resource value: 0x7f060001
			public static int common_google_signin_btn_text_dark_disabled = 2131099649;
			
			// aapt resource value: 0x7f060002
			public static int common_google_signin_btn_text_dark_focused = 2131099650;
			
			// aapt resource value: 0x7f060003
			public static int common_google_signin_btn_text_dark_pressed = 2131099651;
			
			// aapt resource value: 0x7f060009
			public static int common_google_signin_btn_text_light = 2131099657;
			
			// aapt resource value: 0x7f060004
			public static int common_google_signin_btn_text_light_default = 2131099652;
			
			// aapt resource value: 0x7f060005
			public static int common_google_signin_btn_text_light_disabled = 2131099653;
			
			// aapt resource value: 0x7f060006
			public static int common_google_signin_btn_text_light_focused = 2131099654;
			
			// aapt resource value: 0x7f060007
			public static int common_google_signin_btn_text_light_pressed = 2131099655;
			
			static Color() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Color() {
			}
		}
		
		public partial class Drawable {
			
			// aapt resource value: 0x7f020000
			public static int common_full_open_on_phone = 2130837504;
			
			// aapt resource value: 0x7f020001
			public static int common_google_signin_btn_icon_dark = 2130837505;
			
			// aapt resource value: 0x7f020002
			public static int common_google_signin_btn_icon_dark_disabled = 2130837506;
			
			// aapt resource value: 0x7f020003
			public static int common_google_signin_btn_icon_dark_focused = 2130837507;
			
			// aapt resource value: 0x7f020004
			public static int common_google_signin_btn_icon_dark_normal = 2130837508;
			
			// aapt resource value: 0x7f020005
			public static int common_google_signin_btn_icon_dark_pressed = 2130837509;
			
			// aapt resource value: 0x7f020006
			public static int common_google_signin_btn_icon_light = 2130837510;
			
			// aapt resource value: 0x7f020007
			public static int common_google_signin_btn_icon_light_disabled = 2130837511;
			
			// aapt resource value: 0x7f020008
			public static int common_google_signin_btn_icon_light_focused = 2130837512;
			
			// aapt resource value: 0x7f020009
			public static int common_google_signin_btn_icon_light_normal = 2130837513;
			
			// aapt resource value: 0x7f02000a
			public static int common_google_signin_btn_icon_light_pressed = 2130837514;
			
			// aapt resource value: 0x7f02000b
			public static int common_google_signin_btn_text_dark = 2130837515;
			
			// aapt resource value: 0x7f02000c
			public static int common_google_signin_btn_text_dark_disabled = 2130837516;
			
			// aapt resource value: 0x7f02000d
			public static int common_google_signin_btn_text_dark_focused = 2130837517;
			
			// aapt resource value: 0x7f02000e
			public static int common_google_signin_btn_text_dark_normal = 2130837518;
			
			// aapt resource value: 0x7f02000f
			public static int common_google_signin_btn_text_dark_pressed = 2130837519;
			
			// aapt resource value: 0x7f020010
			public static int common_google_signin_btn_text_light = 2130837520;
			
			// aapt resource value: 0x7f020011
			public static int common_google_signin_btn_text_light_disabled = 2130837521;
			
			// aapt resource value: 0x7f020012
			public static int common_google_signin_btn_text_light_focused = 2130837522;
			
			// aapt resource value: 0x7f020013
			public static int common_google_signin_btn_text_light_normal = 2130837523;
			
			// aapt resource value: 0x7f020014
			public static int common_google_signin_btn_text_light_pressed = 2130837524;
			
			static Drawable() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Drawable() {
			}
		}
		
		public partial class Id {
			
			// aapt resource value: 0x7f070000
			public static int adjust_height = 2131165184;
			
			// aapt resource value: 0x7f070001
			public static int adjust_width = 2131165185;
			
			// aapt resource value: 0x7f070006
			public static int auto = 2131165190;
			
			// aapt resource value: 0x7f070007
			public static int dark = 2131165191;
			
			// aapt resource value: 0x7f070003
			public static int icon_only = 2131165187;
			
			// aapt resource value: 0x7f070008
			public static int light = 2131165192;
			
			// aapt resource value: 0x7f070002
			public static int none = 2131165186;
			
			// aapt resource value: 0x7f070004
			public static int standard = 2131165188;
			
			// aapt resource value: 0x7f070005
			public static int wide = 2131165189;
			
			static Id() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Id() {
			}
		}
		
		public partial class Integer {
			
			// aapt resource value: 0x7f040000
			public static int google_play_services_version = 2130968576;
			
			static Integer() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Integer() {
			}
		}
		
		public partial class Raw {
			
			// aapt resource value: 0x7f030000
			public static int gtm_analytics = 2130903040;
			
			static Raw() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Raw() {
			}
		}
		
		public partial class String {
			
			// aapt resource value: 0x7f050001
			public static int common_google_play_services_enable_button = 2131034113;
			
			// aapt resource value: 0x7f050002
			public static int common_google_play_services_enable_text = 2131034114;
			
			// aapt resource value: 0x7f050003
			public static int common_google_play_services_enable_title = 2131034115;
			
			// aapt resource value: 0x7f050004
			public static int common_google_play_services_install_button = 2131034116;
			
			// aapt resource value: 0x7f050005
			public static int common_google_play_services_install_text = 2131034117;
			
			// aapt resource value: 0x7f050006
			public static int common_google_play_services_install_title = 2131034118;
			
			// aapt resource value: 0x7f050007
			public static int common_google_play_services_notification_ticker = 2131034119;
			
			// aapt resource value: 0x7f050000
			public static int common_google_play_services_unknown_issue = 2131034112;
			
			// aapt resource value: 0x7f050008
			public static int common_google_play_services_unsupported_text = 2131034120;
			
			// aapt resource value: 0x7f050009
			public static int common_google_play_services_update_button = 2131034121;
			
			// aapt resource value: 0x7f05000a
			public static int common_google_play_services_update_text = 2131034122;
			
			// aapt resource value: 0x7f05000b
			public static int common_google_play_services_update_title = 2131034123;
			
			// aapt resource value: 0x7f05000c
			public static int common_google_play_services_updating_text = 2131034124;
			
			// aapt resource value: 0x7f05000d
			public static int common_google_play_services_wear_update_text = 2131034125;
			
			// aapt resource value: 0x7f05000e
			public static int common_open_on_phone = 2131034126;
			
			// aapt resource value: 0x7f05000f
			public static int common_signin_button_text = 2131034127;
			
			// aapt resource value: 0x7f050010
			public static int common_signin_button_text_long = 2131034128;
			
			// aapt resource value: 0x7f050011
			public static int library_name = 2131034129;
			
			// Used by the app (XFMapFragment); added by hand, with new ids in this type's range.
			public static int cancel = 2131034130;
			
			public static int ok = 2131034131;
			
			static String() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private String() {
			}
		}
		
		public partial class Styleable {
			
			// aapt resource value: { 7f010000, 7f010001, 7f010002 }
			public static int[] LoadingImageView = new int[] {
					2130771968,
					2130771969,
					2130771970};
			
			// aapt resource value: 2
			public static int LoadingImageView_circleCrop = 2;
			
			// aapt resource value: 1
			public static int LoadingImageView_imageAspectRatio = 1;
			
			// aapt resource value: 0
			public static int LoadingImageView_imageAspectRatioAdjust = 0;
			
			// aapt resource value: { 7f010003, 7f010004, 7f010005 }
			public static int[] SignInButton = new int[] {
					2130771971,
					2130771972,
					2130771973};
			
			// aapt resource value: 0
			public static int SignInButton_buttonSize = 0;
			
			// aapt resource value: 1
			public static int SignInButton_colorScheme = 1;
			
			// aapt resource value: 2
			public static int SignInButton_scopeUris = 2;
			
			static Styleable() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Styleable() {
			}
		}
	}
}
#pragma warning restore 1591
