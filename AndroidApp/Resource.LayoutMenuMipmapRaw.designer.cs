#pragma warning disable 1591

namespace AndroidApp
{
	public partial class Resource
	{

		public class Layout
		{
			
			static Layout()
			{
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Layout()
			{
			}
			
			// aapt resource value: 0x7f040000
			public const int abc_action_bar_title_item = 2130968576;
			
			// aapt resource value: 0x7f040001
			public const int abc_action_bar_up_container = 2130968577;
			
			// aapt resource value: 0x7f040002
			public const int abc_action_bar_view_list_nav_layout = 2130968578;
			
			// aapt resource value: 0x7f040003
			public const int abc_action_menu_item_layout = 2130968579;
			
			// aapt resource value: 0x7f040004
			public const int abc_action_menu_layout = 2130968580;
			
			// aapt resource value: 0x7f040005
			public const int abc_action_mode_bar = 2130968581;
			
			// aapt resource value: 0x7f040006
			public const int abc_action_mode_close_item_material = 2130968582;
			
			// aapt resource value: 0x7f040007
			public const int abc_activity_chooser_view = 2130968583;
			
			// aapt resource value: 0x7f040008
			public const int abc_activity_chooser_view_list_item = 2130968584;
			
			// aapt resource value: 0x7f040009
			public const int abc_alert_dialog_button_bar_material = 2130968585;
			
			// aapt resource value: 0x7f04000a
			public const int abc_alert_dialog_material = 2130968586;
			
			// aapt resource value: 0x7f04000b
			public const int abc_alert_dialog_title_material = 2130968587;
			
			// aapt resource value: 0x7f04000c
			public const int abc_dialog_title_material = 2130968588;
			
			// aapt resource value: 0x7f04000d
			public const int abc_expanded_menu_layout = 2130968589;
			
			// aapt resource value: 0x7f04000e
			public const int abc_list_menu_item_checkbox = 2130968590;
			
			// aapt resource value: 0x7f04000f
			public const int abc_list_menu_item_icon = 2130968591;
			
			// aapt resource value: 0x7f040010
			public const int abc_list_menu_item_layout = 2130968592;
			
			// aapt resource value: 0x7f040011
			public const int abc_list_menu_item_radio = 2130968593;
			
			// aapt resource value: 0x7f040012
			public const int abc_popup_menu_header_item_layout = 2130968594;
			
			// aapt resource value: 0x7f040013
			public const int abc_popup_menu_item_layout = 2130968595;
			
			// aapt resource value: 0x7f040014
			public const int abc_screen_content_include = 2130968596;
			
			// aapt resource value: 0x7f040015
			public const int abc_screen_simple = 2130968597;
			
			// aapt resource value: 0x7f040016
			public const int abc_screen_simple_overlay_action_mode = 2130968598;
			
			// aapt resource value: 0x7f040017
			public const int abc_screen_toolbar = 2130968599;
			
			// aapt resource value: 0x7f040018
			public const int abc_search_dropdown_item_icons_2line = 2130968600;
			
			// aapt resource value: 0x7f040019
			public const int abc_search_view = 2130968601;
			
			// aapt resource value: 0x7f04001a
			public const int abc_select_dialog_material = 2130968602;
			
			// aapt resource value: 0x7f04001b
			public const int activity_find_hearing_aid = 2130968603;
			
			// aapt resource value: 0x7f04001c
			public const int activity_location = 2130968604;
			
			// aapt resource value: 0x7f04001d
			public const int activity_main = 2130968605;
			
			// aapt resource value: 0x7f04001e
			public const int activity_main_settings = 2130968606;
			
			// aapt resource value: 0x7f04001f
			public const int activity_memory_hub = 2130968607;
			
			// aapt resource value: 0x7f040020
			public const int activity_memory_summary = 2130968608;
			
			// aapt resource value: 0x7f040021
			public const int activity_settings = 2130968609;
			
			// aapt resource value: 0x7f040022
			public const int activity_soundspace = 2130968610;
			
			// aapt resource value: 0x7f040023
			public const int activity_web_view = 2130968611;
			
			// aapt resource value: 0x7f040024
			public const int activity_xf_map = 2130968612;
			
			// aapt resource value: 0x7f040025
			public const int adapter_bluetooth_device_list = 2130968613;
			
			// aapt resource value: 0x7f040026
			public const int CoachmarkActivityLayout = 2130968614;
			
			// aapt resource value: 0x7f040027
			public const int custom_volume_slider = 2130968615;
			
			// aapt resource value: 0x7f040028
			public const int design_bottom_navigation_item = 2130968616;
			
			// aapt resource value: 0x7f040029
			public const int design_bottom_sheet_dialog = 2130968617;
			
			// aapt resource value: 0x7f04002a
			public const int design_layout_snackbar = 2130968618;
			
			// aapt resource value: 0x7f04002b
			public const int design_layout_snackbar_include = 2130968619;
			
			// aapt resource value: 0x7f04002c
			public const int design_layout_tab_icon = 2130968620;
			
			// aapt resource value: 0x7f04002d
			public const int design_layout_tab_text = 2130968621;
			
			// aapt resource value: 0x7f04002e
			public const int design_menu_item_action_area = 2130968622;
			
			// aapt resource value: 0x7f04002f
			public const int design_navigation_item = 2130968623;
			
			// aapt resource value: 0x7f040030
			public const int design_navigation_item_header = 2130968624;
			
			// aapt resource value: 0x7f040031
			public const int design_navigation_item_separator = 2130968625;
			
			// aapt resource value: 0x7f040032
			public const int design_navigation_item_subheader = 2130968626;
			
			// aapt resource value: 0x7f040033
			public const int design_navigation_menu = 2130968627;
			
			// aapt resource value: 0x7f040034
			public const int design_navigation_menu_item = 2130968628;
			
			// aapt resource value: 0x7f040035
			public const int design_text_input_password_icon = 2130968629;
			
			// aapt resource value: 0x7f040036
			public const int dialog_create_custom = 2130968630;
			
			// aapt resource value: 0x7f040037
			public const int dialog_user_input = 2130968631;
			
			// aapt resource value: 0x7f040038
			public const int drawer_list_item = 2130968632;
			
			// aapt resource value: 0x7f040039
			public const int fmha_map_marker = 2130968633;
			
			// aapt resource value: 0x7f04003a
			public const int frag_auto_memory_change = 2130968634;
			
			// aapt resource value: 0x7f04003b
			public const int frag_beacon_list = 2130968635;
			
			// aapt resource value: 0x7f04003c
			public const int frag_connection_help_app_settings = 2130968636;
			
			// aapt resource value: 0x7f04003d
			public const int frag_connection_help_battery_doors = 2130968637;
			
			// aapt resource value: 0x7f04003e
			public const int frag_connection_help_bluetooth = 2130968638;
			
			// aapt resource value: 0x7f04003f
			public const int frag_connection_help_restart = 2130968639;
			
			// aapt resource value: 0x7f040040
			public const int frag_connection_issue = 2130968640;
			
			// aapt resource value: 0x7f040041
			public const int frag_find_hearing_aid_map = 2130968641;
			
			// aapt resource value: 0x7f040042
			public const int frag_fmha_search = 2130968642;
			
			// aapt resource value: 0x7f040043
			public const int frag_list_bluetooth_devices = 2130968643;
			
			// aapt resource value: 0x7f040044
			public const int frag_memory_summary_list = 2130968644;
			
			// aapt resource value: 0x7f040045
			public const int frag_more_features_screen = 2130968645;
			
			// aapt resource value: 0x7f040046
			public const int frag_personalize = 2130968646;
			
			// aapt resource value: 0x7f040047
			public const int frag_remote_control_screen = 2130968647;
			
			// aapt resource value: 0x7f040048
			public const int frag_setup_instruction_confirmation = 2130968648;
			
			// aapt resource value: 0x7f040049
			public const int frag_setup_selection = 2130968649;
			
			// aapt resource value: 0x7f04004a
			public const int frag_soundspace = 2130968650;
			
			// aapt resource value: 0x7f04004b
			public const int frag_soundspace_map = 2130968651;
			
			// aapt resource value: 0x7f04004c
			public const int frag_tinnitus = 2130968652;
			
			// aapt resource value: 0x7f04004d
			public const int frag_webview = 2130968653;
			
			// aapt resource value: 0x7f04004e
			public const int frag_whats_new = 2130968654;
			
			// aapt resource value: 0x7f04004f
			public const int fragment_btperipheral = 2130968655;
			
			// aapt resource value: 0x7f040050
			public const int fragment_btperipheral_list = 2130968656;
			
			// aapt resource value: 0x7f040051
			public const int fragment_feedback = 2130968657;
			
			// aapt resource value: 0x7f040052
			public const int hockeyapp_activity_expiry_info = 2130968658;
			
			// aapt resource value: 0x7f040053
			public const int hockeyapp_activity_feedback = 2130968659;
			
			// aapt resource value: 0x7f040054
			public const int hockeyapp_activity_login = 2130968660;
			
			// aapt resource value: 0x7f040055
			public const int hockeyapp_activity_update = 2130968661;
			
			// aapt resource value: 0x7f040056
			public const int hockeyapp_fragment_update = 2130968662;
			
			// aapt resource value: 0x7f040057
			public const int hockeyapp_view_feedback_message = 2130968663;
			
			// aapt resource value: 0x7f040058
			public const int include_memory_drawer_opener = 2130968664;
			
			// aapt resource value: 0x7f040059
			public const int location_spinner_dropdown_item = 2130968665;
			
			// aapt resource value: 0x7f04005a
			public const int map_info_window_adapter = 2130968666;
			
			// aapt resource value: 0x7f04005b
			public const int memory_list_view_adapter_cell = 2130968667;
			
			// aapt resource value: 0x7f04005c
			public const int mr_chooser_dialog = 2130968668;
			
			// aapt resource value: 0x7f04005d
			public const int mr_chooser_list_item = 2130968669;
			
			// aapt resource value: 0x7f04005e
			public const int mr_controller_material_dialog_b = 2130968670;
			
			// aapt resource value: 0x7f04005f
			public const int mr_controller_volume_item = 2130968671;
			
			// aapt resource value: 0x7f040060
			public const int mr_playback_control = 2130968672;
			
			// aapt resource value: 0x7f040061
			public const int mr_volume_control = 2130968673;
			
			// aapt resource value: 0x7f040062
			public const int notification_action = 2130968674;
			
			// aapt resource value: 0x7f040063
			public const int notification_action_tombstone = 2130968675;
			
			// aapt resource value: 0x7f040064
			public const int notification_drawer_layout = 2130968676;
			
			// aapt resource value: 0x7f040065
			public const int notification_drawer_layout_small = 2130968677;
			
			// aapt resource value: 0x7f040066
			public const int notification_media_action = 2130968678;
			
			// aapt resource value: 0x7f040067
			public const int notification_media_cancel_action = 2130968679;
			
			// aapt resource value: 0x7f040068
			public const int notification_template_big_media = 2130968680;
			
			// aapt resource value: 0x7f040069
			public const int notification_template_big_media_custom = 2130968681;
			
			// aapt resource value: 0x7f04006a
			public const int notification_template_big_media_narrow = 2130968682;
			
			// aapt resource value: 0x7f04006b
			public const int notification_template_big_media_narrow_custom = 2130968683;
			
			// aapt resource value: 0x7f04006c
			public const int notification_template_custom_big = 2130968684;
			
			// aapt resource value: 0x7f04006d
			public const int notification_template_icon_group = 2130968685;
			
			// aapt resource value: 0x7f04006e
			public const int notification_template_lines_media = 2130968686;
			
			// aapt resource value: 0x7f04006f
			public const int notification_template_media = 2130968687;
			
			// aapt resource value: 0x7f040070
			public const int notification_template_media_custom = 2130968688;
			
			// aapt resource value: 0x7f040071
			public const int notification_template_part_chronometer = 2130968689;
			
			// aapt resource value: 0x7f040072
			public const int notification_template_part_time = 2130968690;
			
			// aapt resource value: 0x7f040073
			public const int popup_activity = 2130968691;
			
			// aapt resource value: 0x7f040074
			public const int select_dialog_item_material = 2130968692;
			
			// aapt resource value: 0x7f040075
			public const int select_dialog_multichoice_material = 2130968693;
			
			// aapt resource value: 0x7f040076
			public const int select_dialog_singlechoice_material = 2130968694;
			
			// aapt resource value: 0x7f040077
			public const int setup_activity = 2130968695;
			
			// aapt resource value: 0x7f040078
			public const int setup_confirmation_list_item = 2130968696;
			
			// aapt resource value: 0x7f040079
			public const int spinner_dropdown_item = 2130968697;
			
			// aapt resource value: 0x7f04007a
			public const int support_simple_spinner_dropdown_item = 2130968698;
			
			// aapt resource value: 0x7f04007b
			public const int swipeable_help_activity = 2130968699;
			
			// aapt resource value: 0x7f04007c
			public const int tinnitus_spinner_dropdown_item = 2130968700;
			
			// aapt resource value: 0x7f04007d
			public const int view_app_drawer = 2130968701;
			
			// aapt resource value: 0x7f04007e
			public const int view_beacon_list = 2130968702;
			
			// aapt resource value: 0x7f04007f
			public const int view_combo_button = 2130968703;
			
			// aapt resource value: 0x7f040080
			public const int view_connection_help_next = 2130968704;
			
			// aapt resource value: 0x7f040081
			public const int view_connection_indicator = 2130968705;
			
			// aapt resource value: 0x7f040082
			public const int view_connection_status_container = 2130968706;
			
			// aapt resource value: 0x7f040083
			public const int view_custom_action_bar = 2130968707;
			
			// aapt resource value: 0x7f040084
			public const int view_delete_button = 2130968708;
			
			// aapt resource value: 0x7f040085
			public const int view_directionality_container = 2130968709;
			
			// aapt resource value: 0x7f040086
			public const int view_directionality_page = 2130968710;
			
			// aapt resource value: 0x7f040087
			public const int view_enter_memory_name = 2130968711;
			
			// aapt resource value: 0x7f040088
			public const int view_fmha_search_bar = 2130968712;
			
			// aapt resource value: 0x7f040089
			public const int view_hub_cancel_save = 2130968713;
			
			// aapt resource value: 0x7f04008a
			public const int view_memories_list = 2130968714;
			
			// aapt resource value: 0x7f04008b
			public const int view_memories_list_item = 2130968715;
			
			// aapt resource value: 0x7f04008c
			public const int view_memory_choice = 2130968716;
			
			// aapt resource value: 0x7f04008d
			public const int view_memory_list = 2130968717;
			
			// aapt resource value: 0x7f04008e
			public const int view_memory_summary_list = 2130968718;
			
			// aapt resource value: 0x7f04008f
			public const int view_more_features_list = 2130968719;
			
			// aapt resource value: 0x7f040090
			public const int view_noise_management = 2130968720;
			
			// aapt resource value: 0x7f040091
			public const int view_noise_management_card = 2130968721;
			
			// aapt resource value: 0x7f040092
			public const int view_noise_management_container = 2130968722;
			
			// aapt resource value: 0x7f040093
			public const int view_noise_management_video_page = 2130968723;
			
			// aapt resource value: 0x7f040094
			public const int view_slidepad = 2130968724;
			
			// aapt resource value: 0x7f040095
			public const int view_soundspace_orb = 2130968725;
			
			// aapt resource value: 0x7f040096
			public const int view_soundspace_start = 2130968726;
			
			// aapt resource value: 0x7f040097
			public const int view_soundspace_start_card = 2130968727;
			
			// aapt resource value: 0x7f040098
			public const int widget = 2130968728;
			
			// aapt resource value: 0x7f040099
			public const int widget_disabled = 2130968729;
			
			// aapt resource value: 0x7f04009a
			public const int widget_loading = 2130968730;
			
			// Used by the code and its resources; added by hand, with new ids in this type's range.
			// aapt resource value: 0x7f04009b
			public const int AutomaticMemoryLayout = 2130968731;
			
			// aapt resource value: 0x7f04009c
			public const int CustomMemoryEdit = 2130968732;
			
			// aapt resource value: 0x7f04009d
			public const int FindHearingAidActivityLayout = 2130968733;
			
			// aapt resource value: 0x7f04009e
			public const int FragmentFindHearingAidsMap = 2130968734;
			
			// aapt resource value: 0x7f04009f
			public const int FragmentFindHearingAidsSearch = 2130968735;
			
			// aapt resource value: 0x7f0400a0
			public const int FragmentWebview = 2130968736;
			
			// aapt resource value: 0x7f0400a1
			public const int LayoutFragmentSetupConfirmation = 2130968737;
			
			// aapt resource value: 0x7f0400a2
			public const int LayoutNoiseManagementCard = 2130968738;
			
			// aapt resource value: 0x7f0400a3
			public const int LayoutPopupActivity = 2130968739;
			
			// aapt resource value: 0x7f0400a4
			public const int LayoutSoundspaceStartCard = 2130968740;
			
			// aapt resource value: 0x7f0400a5
			public const int NoiseControlDirectionalityPage = 2130968741;
			
			// aapt resource value: 0x7f0400a6
			public const int RemoteControlSimple = 2130968742;
			
			// aapt resource value: 0x7f0400a7
			public const int SettingsLayout = 2130968743;
			
			// aapt resource value: 0x7f0400a8
			public const int SwipeableHelpLayout = 2130968744;
			
			// aapt resource value: 0x7f0400a9
			public const int TinnitusFragment = 2130968745;
			
			// aapt resource value: 0x7f0400aa
			public const int actionbar = 2130968746;
			
			// aapt resource value: 0x7f0400ab
			public const int activity_lobby = 2130968747;
			
			// aapt resource value: 0x7f0400ac
			public const int beacon_list_item = 2130968748;
			
			// aapt resource value: 0x7f0400ad
			public const int color_spinner_layout = 2130968749;
			
			// aapt resource value: 0x7f0400ae
			public const int component_connection_indicator = 2130968750;
			
			// aapt resource value: 0x7f0400af
			public const int fmha_marker_custom = 2130968751;
			
			// aapt resource value: 0x7f0400b0
			public const int fragment_beacon_list = 2130968752;
			
			// aapt resource value: 0x7f0400b1
			public const int fragment_soundspace_v2 = 2130968753;
			
			// aapt resource value: 0x7f0400b2
			public const int homeWidget = 2130968754;
			
			// aapt resource value: 0x7f0400b3
			public const int homeWidget_disc = 2130968755;
			
			// aapt resource value: 0x7f0400b4
			public const int layout_appdrawer = 2130968756;
			
			// aapt resource value: 0x7f0400b5
			public const int layout_soundspace_orb = 2130968757;
			
			// aapt resource value: 0x7f0400b6
			public const int list_item_delete = 2130968758;
			
			// aapt resource value: 0x7f0400b7
			public const int list_item_memory_option = 2130968759;
			
			// aapt resource value: 0x7f0400b8
			public const int map_info_window = 2130968760;
			
			// aapt resource value: 0x7f0400b9
			public const int map_memory_handling_view = 2130968761;
			
			// aapt resource value: 0x7f0400ba
			public const int memory_hub = 2130968762;
			
			// aapt resource value: 0x7f0400bb
			public const int memory_list = 2130968763;
			
			// aapt resource value: 0x7f0400bc
			public const int memory_list_item = 2130968764;
			
			// aapt resource value: 0x7f0400bd
			public const int memory_summary = 2130968765;
			
			// aapt resource value: 0x7f0400be
			public const int noisemanagementpage = 2130968766;
			
			// aapt resource value: 0x7f0400bf
			public const int noisemanagementview = 2130968767;
			
			// aapt resource value: 0x7f0400c0
			public const int notification_main = 2130968768;
			
			// aapt resource value: 0x7f0400c1
			public const int search_bar = 2130968769;
			
			// aapt resource value: 0x7f0400c2
			public const int setupconfirm_list_combobutton = 2130968770;
			
			// aapt resource value: 0x7f0400c3
			public const int setupconfirm_list_item = 2130968771;
			
			// aapt resource value: 0x7f0400c4
			public const int small_notification_main = 2130968772;
			
			// aapt resource value: 0x7f0400c5
			public const int soundspacestart = 2130968773;
			
			// aapt resource value: 0x7f0400c6
			public const int view_connection_help_appsettings = 2130968774;
			
			// aapt resource value: 0x7f0400c7
			public const int view_connection_help_bluetooth = 2130968775;
			
			// aapt resource value: 0x7f0400c8
			public const int view_connection_help_hatchups = 2130968776;
			
			// aapt resource value: 0x7f0400c9
			public const int view_connection_help_restart = 2130968777;
			
			// aapt resource value: 0x7f0400ca
			public const int view_noise_management_directionality_page = 2130968778;
			
			// aapt resource value: 0x7f0400cb
			public const int whatsnew = 2130968779;
			
			// aapt resource value: 0x7f0400cc
			public const int xf_mapsummary_fragment = 2130968780;
			
			// aapt resource value: 0x7f0400cd
			public const int xf_memorysummarylist_fragment = 2130968781;
			
			// aapt resource value: 0x7f0400ce
			public const int activity_automatic_memory = 2130968782;
			
		}
		
		public class Menu
		{
			
			static Menu()
			{
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Menu()
			{
			}
			
			// aapt resource value: 0x7f120000
			public const int available_device_menu = 2131886080;
			
			// aapt resource value: 0x7f120001
			public const int find_hearing_aid_map_menu = 2131886081;
			
			// aapt resource value: 0x7f120002
			public const int menu_memory_summary = 2131886082;
			
			// aapt resource value: 0x7f120003
			public const int remote_screen_menu = 2131886083;
			
			// aapt resource value: 0x7f120004
			public const int settings_main_menu = 2131886084;
			
			// aapt resource value: 0x7f120005
			public const int setup_menu = 2131886085;
			
			// aapt resource value: 0x7f120006
			public const int soundspace_map_menu = 2131886086;
			
			// aapt resource value: 0x7f120007
			public const int soundspace_menu = 2131886087;
			
			// aapt resource value: 0x7f120008
			public const int soundspace_start_menu = 2131886088;
			
			// aapt resource value: 0x7f120009
			public const int webview_print_menu = 2131886089;
			
			// Used by the code and its resources; added by hand, with new ids in this type's range.
			// aapt resource value: 0x7f12000a
			public const int map_page_menu_actions = 2131886090;
			
			// aapt resource value: 0x7f12000b
			public const int webview_menu_actions = 2131886091;
			
		}
		
		public class Mipmap
		{
			
			static Mipmap()
			{
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Mipmap()
			{
			}
			
			// aapt resource value: 0x7f030000
			public const int ic_launcher = 2130903040;
		}
		
		public class Raw
		{
			
			static Raw()
			{
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Raw()
			{
			}
			
			// aapt resource value: 0x7f090000
			public const int crowd_360 = 2131296256;
			
			// aapt resource value: 0x7f090001
			public const int machine_360 = 2131296257;
			
			// aapt resource value: 0x7f090002
			public const int offline = 2131296258;
			
			// aapt resource value: 0x7f090003
			public const int wearable = 2131296259;
			
			// aapt resource value: 0x7f090004
			public const int wind = 2131296260;
			
			// Used by the code and its resources; added by hand, with new ids in this type's range.
			// aapt resource value: 0x7f090005
			public const int support_offline = 2131296261;
			
		}
	}
}
#pragma warning restore 1591
