#pragma warning disable 1591

[assembly: global::Android.Runtime.ResourceDesignerAttribute("AndroidApp.Resource", IsApplication=true)]

namespace AndroidApp {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "1.0.0.0")]
    public partial class Resource {
        public partial class Drawable {
            static Drawable() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            private Drawable() {
            }
            // Used by the code and its resources; added by hand, with new ids in this type's range.
            
            public const int CoachmarksDownArrowRed = 2130837504;
            
            public const int arrow_down = 2130837505;
            
            public const int arrowright = 2130837506;
            
            public const int automatic_button_rest = 2130837507;
            
            public const int beacon_wifi = 2130837508;
            
            public const int btn_gray = 2130837509;
            
            public const int coach_drag_animated = 2130837510;
            
            public const int coach_point_animated = 2130837511;
            
            public const int green_round_button = 2130837512;
            
            public const int location_button_rest = 2130837513;
            
            public const int logo_allamerican = 2130837514;
            
            public const int logo_brarilio = 2130837515;
            
            public const int logo_kind = 2130837516;
            
            public const int logo_lanravel = 2130837517;
            
            public const int logo_notification = 2130837518;
            
            public const int logo_prinovan = 2130837519;
            
            public const int logo_syledor = 2130837520;
            
            public const int logo_taldavan = 2130837521;
            
            public const int mar_muted = 2130837522;
            
            public const int mar_unmuted = 2130837523;
            
            public const int marker_both_centered = 2130837524;
            
            public const int microphone_down = 2130837525;
            
            public const int microphone_up = 2130837526;
            
            public const int mute_button = 2130837527;
            
            public const int notification_exclamation = 2130837528;
            
            public const int progress = 2130837529;
            
            public const int rounded_corner = 2130837530;
            
            public const int single_tail_left_centered = 2130837531;
            
            public const int single_tail_right_centered = 2130837532;
            
            public const int unmute_button = 2130837533;
            
            public const int widget_button = 2130837534;
            
            public const int widget_button_blue = 2130837535;
            
            public const int zenrovio_logo = 2130837536;
            
            public const int search_bar_gradient = 2130837537;
            
            public const int noise_management_placeholder = 2130837538;
            
        }
        public class Id {
            public const int Adapter_BluetoothDeviceList_Check = 2131689635;
            
            public const int Adapter_BluetoothDeviceList_Name = 2131689634;
            
            public const int AppDrawer_Scrollview = 2131689902;
            
            public const int CustomVolumeSlider_seekbar = 2131689639;
            
            public const int CustomVolumeSlider_text = 2131689638;
            
            public const int FMHA_Map_Marker_Address = 2131689663;
            
            public const int FMHA_Map_Marker_Last = 2131689662;
            
            public const int FMHA_Map_Marker_LastTop = 2131689660;
            
            public const int FMHA_Map_Marker_Side = 2131689661;
            
            public const int FMHA_Map_Marker_SideTop = 2131689659;
            
            public const int FMHA_Map_Marker_TopContainer = 2131689658;
            
            public const int FindHearingAidSearchBar_Background = 2131689943;
            
            public const int FindHearingAidSearchBar_Connection = 2131689940;
            
            public const int FindHearingAidSearchBar_ConnectionContainer = 2131689939;
            
            public const int FindHearingAidSearchBar_Container = 2131689942;
            
            public const int FindHearingAidSearchBar_Overlay = 2131689944;
            
            public const int FindHearingAidSearchBar_Text = 2131689941;
            
            public const int Frag_ConnectionIssue_AppRestartLayout = 2131689686;
            
            public const int Frag_ConnectionIssue_BatteryDoors = 2131689688;
            
            public const int Frag_ConnectionIssue_Bluetooth = 2131689690;
            
            public const int Frag_ConnectionIssue_BluetoothLayout = 2131689689;
            
            public const int Frag_ConnectionIssue_ForceStop = 2131689687;
            
            public const int Frag_ConnectionIssue_MainLayout = 2131689685;
            
            public const int Frag_FindHearingAid_MapContainer = 2131689691;
            
            public const int Frag_FindHearingAid_Search_Container = 2131689692;
            
            public const int Frag_FindHearingAid_Search_Header = 2131689693;
            
            public const int Frag_FindHearingAid_Search_SubHeader = 2131689694;
            
            public const int Frag_FindHearingAid_Search_bar1 = 2131689695;
            
            public const int Frag_FindHearingAid_Search_bar2 = 2131689696;
            
            public const int Frag_ListBluetoothDevices_Demo = 2131689699;
            
            public const int Frag_ListBluetoothDevices_Done = 2131689700;
            
            public const int Frag_ListBluetoothDevices_Footer = 2131689698;
            
            public const int Frag_ListBluetoothDevices_List = 2131689702;
            
            public const int Frag_ListBluetoothDevices_Text = 2131689701;
            
            public const int Frag_ListBluetoothDevices_refresher = 2131689697;
            
            public const int Frag_MemoryChoiceList_Container = 2131689621;
            
            public const int Frag_RemoteControlScreen_ActiveName = 2131689825;
            
            public const int Frag_RemoteControlScreen_Center = 2131689721;
            
            public const int Frag_RemoteControlScreen_DrawerOpener = 2131689822;
            
            public const int Frag_RemoteControlScreen_LeftSlider = 2131689724;
            
            public const int Frag_RemoteControlScreen_Mute = 2131689727;
            
            public const int Frag_RemoteControlScreen_OpenerLeft = 2131689823;
            
            public const int Frag_RemoteControlScreen_OpenerMemory = 2131689824;
            
            public const int Frag_RemoteControlScreen_RightSlider = 2131689722;
            
            public const int Frag_RemoteControlScreen_SlidePad = 2131689723;
            
            public const int Frag_RemoteControlScreen_iQ = 2131689726;
            
            public const int Frag_SetupInstructionsConfirmation_Bluetooth = 2131689731;
            
            public const int Frag_SetupInstructionsConfirmation_Devices = 2131689728;
            
            public const int Frag_SetupInstructionsConfirmation_Done = 2131689730;
            
            public const int Frag_SetupInstructionsConfirmation_SelectDevices = 2131689729;
            
            public const int Frag_Setup_Selection_ComboButton = 2131689739;
            
            public const int Frag_Setup_Selection_ConnectButton = 2131689737;
            
            public const int Frag_Setup_Selection_Devices = 2131689734;
            
            public const int Frag_Setup_Selection_DevicesBox = 2131689733;
            
            public const int Frag_Setup_Selection_List = 2131689736;
            
            public const int Frag_Setup_Selection_NoDevicesText = 2131689738;
            
            public const int Frag_Setup_Selection_NoDevicesTop = 2131689735;
            
            public const int Frag_Setup_Selection_Title = 2131689732;
            
            public const int Frag_SoundspaceMap_AddPin = 2131689750;
            
            public const int Frag_SoundspaceMap_GoToLocation = 2131689751;
            
            public const int Frag_SoundspaceMap_GoToPin = 2131689752;
            
            public const int Frag_SoundspaceMap_MapContainer = 2131689607;
            
            public const int Frag_SoundspaceMap_MapOverlay = 2131689749;
            
            public const int Frag_SoundspaceMap_ToggleMapType = 2131689753;
            
            public const int Frag_SoundspaceStartScreen_Progress = 2131689997;
            
            public const int Frag_SoundspaceStartScreen_start = 2131689996;
            
            public const int Frag_Soundspace_Orb = 2131689747;
            
            public const int Frag_Soundspace_center = 2131689748;
            
            public const int Frag_SummaryContainer = 2131689623;
            
            public const int Frag_Webview = 2131689780;
            
            public const int LocationActivity_Main = 2131689602;
            
            public const int MapInfoWindowAdapter_Text = 2131689827;
            
            public const int MapInfoWindowAdapter_Title = 2131689826;
            
            public const int MemoriesListItem_Button = 2131689956;
            
            public const int MemoriesListItem_Connected = 2131689951;
            
            public const int MemoriesListItem_Container = 2131689950;
            
            public const int MemoriesListItem_Left = 2131689953;
            
            public const int MemoriesListItem_Name = 2131689955;
            
            public const int MemoriesListItem_Progress = 2131689952;
            
            public const int MemoriesListItem_Right = 2131689954;
            
            public const int MemoriesListLayout_AppMemories = 2131689947;
            
            public const int MemoriesListLayout_CustomProgress = 2131689949;
            
            public const int MemoriesListLayout_HAMemoriesList = 2131689945;
            
            public const int MemoriesListLayout_HAProgress = 2131689946;
            
            public const int MemoriesListLayout_TruLinkMemoriesList = 2131689948;
            
            public const int MemoryHubActivity_Main = 2131689618;
            
            public const int MemoryListViewAdapterCell_Name = 2131689828;
            
            public const int PopupBase_AppIcon = 2131689888;
            
            public const int PopupBase_ButtonContainer = 2131689891;
            
            public const int PopupBase_Message = 2131689890;
            
            public const int PopupBase_Title = 2131689889;
            
            public const int SetupActivity_Layout = 2131689892;
            
            public const int Setup_Confirmation_ListItem_Check = 2131689894;
            
            public const int Setup_Confirmation_ListItem_Text = 2131689893;
            
            public const int SoundspaceActivity_Main = 2131689626;
            
            public const int SoundspaceOrb_Outer = 2131689994;
            
            public const int View_ComboButton_Button = 2131689913;
            
            public const int View_ComboButton_Text = 2131689912;
            
            public const int View_MemorychoiceSoundspace_Progress = 2131689962;
            
            public const int Widget_Down = 2131690001;
            
            public const int Widget_Logo = 2131690000;
            
            public const int Widget_Mute = 2131690003;
            
            public const int Widget_Top = 2131689862;
            
            public const int Widget_Up = 2131690002;
            
            public const int action0 = 2131689868;
            
            public const int action_bar = 2131689584;
            
            public const int action_bar_activity_content = 2131689473;
            
            public const int action_bar_container = 2131689583;
            
            public const int action_bar_root = 2131689579;
            
            public const int action_bar_spinner = 2131689474;
            
            public const int action_bar_subtitle = 2131689550;
            
            public const int action_bar_title = 2131689549;
            
            public const int action_container = 2131689855;
            
            public const int action_context_bar = 2131689585;
            
            public const int action_divider = 2131689872;
            
            public const int action_image = 2131689856;
            
            public const int action_menu_divider = 2131689475;
            
            public const int action_menu_presenter = 2131689476;
            
            public const int action_mode_bar = 2131689581;
            
            public const int action_mode_bar_stub = 2131689580;
            
            public const int action_mode_close_button = 2131689551;
            
            public const int action_text = 2131689857;
            
            public const int actions = 2131689881;
            
            public const int active_memory_text = 2131689707;
            
            public const int activity_chooser_view_content = 2131689552;
            
            public const int adaptive_arc = 2131689933;
            
            public const int @add = 2131689508;
            
            public const int adjust_height = 2131689492;
            
            public const int adjust_width = 2131689493;
            
            public const int alertTitle = 2131689572;
            
            public const int all = 2131689543;
            
            public const int always = 2131689518;
            
            public const int anchorView = 2131689986;
            
            public const int app_drawer_memory_summary = 2131689905;
            
            public const int app_drawer_memory_summary_layout = 2131689903;
            
            public const int app_drawer_settings = 2131689906;
            
            public const int app_drawer_settings_layout = 2131689904;
            
            public const int arrowImage = 2131689959;
            
            public const int auto = 2131689497;
            
            public const int auto_memory__phone_memory_other = 2131689670;
            
            public const int auto_memory_car_memory_current = 2131689674;
            
            public const int auto_memory_car_memory_other = 2131689675;
            
            public const int auto_memory_car_parent_layout = 2131689671;
            
            public const int auto_memory_phone_memory_current = 2131689669;
            
            public const int auto_memory_phone_parent_layout = 2131689666;
            
            public const int automation_beacon_id = 2131689908;
            
            public const int automemory_memory_name = 2131689665;
            
            public const int automemory_topbar = 2131689664;
            
            public const int beaconText = 2131689909;
            
            public const int beacon_explanation = 2131689679;
            
            public const int beacon_header_label = 2131689676;
            
            public const int beacon_image = 2131689911;
            
            public const int beacon_info_button = 2131689678;
            
            public const int beacon_list = 2131689682;
            
            public const int beacon_list_header = 2131689680;
            
            public const int beacon_list_item = 2131689907;
            
            public const int beacon_selected = 2131689910;
            
            public const int beacon_what = 2131689677;
            
            public const int becon_list_swipe_refresh_layout = 2131689681;
            
            public const int beginning = 2131689515;
            
            public const int blue_arc = 2131689931;
            
            public const int bottom = 2131689523;
            
            public const int bullet = 2131689712;
            
            public const int button = 2131689934;
            
            public const int button1 = 2131689987;
            
            public const int button2 = 2131689988;
            
            public const int button3 = 2131689989;
            
            public const int button4 = 2131689990;
            
            public const int buttonPanel = 2131689559;
            
            public const int button_add_response = 2131689807;
            
            public const int button_attachment = 2131689802;
            
            public const int button_login = 2131689812;
            
            public const int button_refresh = 2131689808;
            
            public const int button_send = 2131689803;
            
            public const int button_update = 2131689816;
            
            public const int cancel_action = 2131689869;
            
            public const int car_image = 2131689973;
            
            public const int car_memory_selection = 2131689672;
            
            public const int caret = 2131689980;
            
            public const int center = 2131689530;
            
            public const int center_horizontal = 2131689531;
            
            public const int center_vertical = 2131689532;
            
            public const int checkbox = 2131689575;
            
            public const int checkmark = 2131689965;
            
            public const int chronometer = 2131689877;
            
            public const int circle = 2131689984;
            
            public const int circle_background = 2131689929;
            
            public const int circle_foreground = 2131689930;
            
            public const int clear_edit_text = 2131689938;
            
            public const int clip_horizontal = 2131689539;
            
            public const int clip_vertical = 2131689540;
            
            public const int collapseActionView = 2131689519;
            
            public const int connectionhelp_appsettings = 2131689683;
            
            public const int connectionhelp_bluetoothsettings = 2131689684;
            
            public const int connectionhelp_next = 2131689914;
            
            public const int connectionstatus_connectedimage = 2131689916;
            
            public const int connectionstatus_progressbar = 2131689915;
            
            public const int connectionstatuscontainer_batteryIndicator = 2131689919;
            
            public const int connectionstatuscontainer_progress = 2131689917;
            
            public const int connectionstatuscontainer_side = 2131689918;
            
            public const int content = 2131689787;
            
            public const int contentPanel = 2131689562;
            
            public const int controls_layout = 2131689725;
            
            public const int create_and_save_text = 2131689713;
            
            public const int create_button = 2131689715;
            
            public const int custom = 2131689569;
            
            public const int customPanel = 2131689568;
            
            public const int customactionbar_demotext = 2131689900;
            
            public const int customactionbar_help = 2131689921;
            
            public const int customactionbar_leftconnectionstatus = 2131689924;
            
            public const int customactionbar_logo = 2131689899;
            
            public const int customactionbar_rightconnectionstatus = 2131689923;
            
            public const int customactionbar_statuscontainer = 2131689922;
            
            public const int dark = 2131689498;
            
            public const int decor_content_parent = 2131689582;
            
            public const int default_activity_button = 2131689555;
            
            public const int demo_text = 2131689614;
            
            public const int design_bottom_sheet = 2131689643;
            
            public const int design_menu_item_action_area = 2131689650;
            
            public const int design_menu_item_action_area_stub = 2131689649;
            
            public const int design_menu_item_text = 2131689648;
            
            public const int design_navigation_view = 2131689647;
            
            public const int dialog_edit_text = 2131689654;
            
            public const int dialog_text = 2131689653;
            
            public const int dialog_title = 2131689652;
            
            public const int disableHome = 2131689502;
            
            public const int disable_tinnitus_screen = 2131689779;
            
            public const int disconnected_message = 2131689714;
            
            public const int drawer_layout = 2131689608;
            
            public const int edit_query = 2131689586;
            
            public const int end = 2131689516;
            
            public const int end_padder = 2131689887;
            
            public const int enterAlways = 2131689525;
            
            public const int enterAlwaysCollapsed = 2131689526;
            
            public const int exitUntilCollapsed = 2131689527;
            
            public const int expand_activities_button = 2131689553;
            
            public const int expanded_menu = 2131689574;
            
            public const int feedback_content_frame = 2131689613;
            
            public const int feedback_negative = 2131689793;
            
            public const int feedback_neutral = 2131689791;
            
            public const int feedback_positive = 2131689792;
            
            public const int feedback_title = 2131689790;
            
            public const int feedback_view = 2131689789;
            
            public const int fill = 2131689541;
            
            public const int fill_horizontal = 2131689542;
            
            public const int fill_vertical = 2131689533;
            
            public const int firstImage = 2131689958;
            
            public const int @fixed = 2131689545;
            
            public const int fmha_activity_toolbar = 2131689599;
            
            public const int fmha_tablayout = 2131689600;
            
            public const int fmha_viewpager = 2131689601;
            
            public const int frag_map_cancel = 2131689631;
            
            public const int frag_map_delete = 2131689630;
            
            public const int frag_map_save = 2131689632;
            
            public const int frag_soundspace_leftplaceholder = 2131689745;
            
            public const int frag_soundspace_rightplaceholder = 2131689746;
            
            public const int frag_tinnitus_left_slider = 2131689764;
            
            public const int frag_tinnitus_right_slider = 2131689762;
            
            public const int frag_tinnitus_slide_pad = 2131689763;
            
            public const int header = 2131689979;
            
            public const int home = 2131689477;
            
            public const int homeAsUp = 2131689503;
            
            public const int hybrid = 2131689487;
            
            public const int icon = 2131689557;
            
            public const int icon_group = 2131689882;
            
            public const int icon_only = 2131689494;
            
            public const int id = 2131689786;
            
            public const int ifRoom = 2131689520;
            
            public const int image = 2131689554;
            
            public const int indicator = 2131689637;
            
            public const int info = 2131689878;
            
            public const int info_button = 2131689928;
            
            public const int info_text = 2131689936;
            
            public const int info_text_lower = 2131689991;
            
            public const int input_email = 2131689798;
            
            public const int input_message = 2131689800;
            
            public const int input_name = 2131689797;
            
            public const int input_password = 2131689811;
            
            public const int input_subject = 2131689799;
            
            public const int item_touch_helper_previous_elevation = 2131689472;
            
            public const int label = 2131689935;
            
            public const int label_author = 2131689818;
            
            public const int label_date = 2131689819;
            
            public const int label_last_updated = 2131689805;
            
            public const int label_message = 2131689794;
            
            public const int label_text = 2131689820;
            
            public const int label_title = 2131689814;
            
            public const int label_version = 2131689815;
            
            public const int largeLabel = 2131689641;
            
            public const int layercontainer = 2131689963;
            
            public const int layout_enter_name = 2131689620;
            
            public const int layout_root = 2131689655;
            
            public const int left = 2131689534;
            
            public const int left_arrow = 2131689977;
            
            public const int left_drawer = 2131689615;
            
            public const int light = 2131689499;
            
            public const int line1 = 2131689883;
            
            public const int line3 = 2131689885;
            
            public const int linear = 2131689998;
            
            public const int list = 2131689788;
            
            public const int listMode = 2131689500;
            
            public const int list_attachments = 2131689821;
            
            public const int list_feedback_messages = 2131689809;
            
            public const int list_item = 2131689556;
            
            public const int logo_container = 2131689898;
            
            public const int mainText = 2131689960;
            
            public const int main_activity_toolbar = 2131689610;
            
            public const int main_content_frame = 2131689609;
            
            public const int main_settings_activity_toolbar = 2131689616;
            
            public const int main_tablayout = 2131689611;
            
            public const int main_viewpager = 2131689612;
            
            public const int masked = 2131690005;
            
            public const int media_actions = 2131689871;
            
            public const int mem_summary_map_layout = 2131689968;
            
            public const int mem_summary_text_desc = 2131689969;
            
            public const int memories = 2131689901;
            
            public const int memoryChoicecontainer = 2131689957;
            
            public const int memoryNameInput = 2131689657;
            
            public const int memoryNameText = 2131689970;
            
            public const int memoryText = 2131689964;
            
            public const int memory_activity_Layout = 2131689629;
            
            public const int memory_back = 2131689604;
            
            public const int memory_done = 2131689619;
            
            public const int memory_drawer_header = 2131689897;
            
            public const int memory_name = 2131689633;
            
            public const int memory_name_text = 2131689710;
            
            public const int memory_summary_activity_toolbar = 2131689622;
            
            public const int memory_summary_card = 2131689966;
            
            public const int memory_summary_header = 2131689704;
            
            public const int memory_summary_linear_layout = 2131689703;
            
            public const int memory_summary_recycler_view = 2131689705;
            
            public const int memory_summary_view_switcher = 2131689967;
            
            public const int menu_about = 2131690013;
            
            public const int menu_cancel = 2131690016;
            
            public const int menu_delete = 2131690015;
            
            public const int menu_demo = 2131690014;
            
            public const int menu_done = 2131690007;
            
            public const int menu_help = 2131690012;
            
            public const int menu_mem_summary_list = 2131690010;
            
            public const int menu_mem_summary_map = 2131690009;
            
            public const int menu_mylocation = 2131690008;
            
            public const int menu_print = 2131690018;
            
            public const int menu_refreshsearch = 2131690006;
            
            public const int menu_save = 2131690017;
            
            public const int menu_settings = 2131690011;
            
            public const int middle = 2131689517;
            
            public const int mini = 2131689544;
            
            public const int more_features_fragment = 2131689617;
            
            public const int more_features_list_view = 2131689706;
            
            public const int more_features_name = 2131689975;
            
            public const int mr_art = 2131689841;
            
            public const int mr_chooser_list = 2131689830;
            
            public const int mr_chooser_route_desc = 2131689833;
            
            public const int mr_chooser_route_icon = 2131689831;
            
            public const int mr_chooser_route_name = 2131689832;
            
            public const int mr_chooser_title = 2131689829;
            
            public const int mr_close = 2131689838;
            
            public const int mr_control_divider = 2131689844;
            
            public const int mr_control_play_pause = 2131689850;
            
            public const int mr_control_subtitle = 2131689853;
            
            public const int mr_control_title = 2131689852;
            
            public const int mr_control_title_container = 2131689851;
            
            public const int mr_custom_control = 2131689839;
            
            public const int mr_default_control = 2131689840;
            
            public const int mr_dialog_area = 2131689835;
            
            public const int mr_expandable_area = 2131689834;
            
            public const int mr_group_expand_collapse = 2131689854;
            
            public const int mr_media_main_control = 2131689842;
            
            public const int mr_name = 2131689837;
            
            public const int mr_playback_control = 2131689843;
            
            public const int mr_title_bar = 2131689836;
            
            public const int mr_volume_control = 2131689845;
            
            public const int mr_volume_group_list = 2131689846;
            
            public const int mr_volume_item_icon = 2131689848;
            
            public const int mr_volume_slider = 2131689849;
            
            public const int multiply = 2131689509;
            
            public const int music_image = 2131689972;
            
            public const int navigation_header_container = 2131689646;
            
            public const int never = 2131689521;
            
            public const int nm_switch = 2131689985;
            
            public const int nm_writing_progress = 2131689937;
            
            public const int noise_directionality_page = 2131689925;
            
            public const int noise_management = 2131689981;
            
            public const int noise_management_page = 2131689982;
            
            public const int noise_management_view_pager = 2131689976;
            
            public const int none = 2131689488;
            
            public const int normal = 2131689489;
            
            public const int notification_background = 2131689880;
            
            public const int notification_logo = 2131689863;
            
            public const int notification_main_column = 2131689874;
            
            public const int notification_main_column_container = 2131689873;
            
            public const int notification_title_text_view = 2131689864;
            
            public const int notification_vol_down = 2131689865;
            
            public const int notification_vol_mute = 2131689867;
            
            public const int notification_vol_up = 2131689866;
            
            public const int notificationdrawer_leftstatus = 2131689858;
            
            public const int notificationdrawer_rightstatus = 2131689859;
            
            public const int notificationdrawer_volumedown = 2131689860;
            
            public const int notificationdrawer_volumeup = 2131689861;
            
            public const int open_drawer = 2131689920;
            
            public const int overlay = 2131689709;
            
            public const int pager = 2131689636;
            
            public const int parallax = 2131689537;
            
            public const int parentPanel = 2131689561;
            
            public const int personalization_unavailable_trulink = 2131689718;
            
            public const int personalize_progress = 2131689720;
            
            public const int personalize_recycler_view = 2131689708;
            
            public const int phone_image = 2131689974;
            
            public const int phone_memory_selection = 2131689667;
            
            public const int pin = 2131689538;
            
            public const int placeholder = 2131689927;
            
            public const int professional_disabled = 2131689716;
            
            public const int professional_main = 2131689711;
            
            public const int progress_circular = 2131689478;
            
            public const int progress_horizontal = 2131689479;
            
            public const int prompt_for_memory_name = 2131689656;
            
            public const int radio = 2131689577;
            
            public const int right = 2131689535;
            
            public const int right_arrow = 2131689978;
            
            public const int right_icon = 2131689879;
            
            public const int right_side = 2131689875;
            
            public const int satellite = 2131689490;
            
            public const int screen = 2131689510;
            
            public const int scroll = 2131689528;
            
            public const int scrollIndicatorDown = 2131689567;
            
            public const int scrollIndicatorUp = 2131689563;
            
            public const int scrollView = 2131689564;
            
            public const int scrollable = 2131689546;
            
            public const int search_badge = 2131689588;
            
            public const int search_bar = 2131689587;
            
            public const int search_button = 2131689589;
            
            public const int search_close_btn = 2131689594;
            
            public const int search_edit_frame = 2131689590;
            
            public const int search_go_btn = 2131689596;
            
            public const int search_mag_icon = 2131689591;
            
            public const int search_plate = 2131689592;
            
            public const int search_src_text = 2131689593;
            
            public const int search_voice_btn = 2131689597;
            
            public const int select_dialog_listview = 2131689598;
            
            public const int select_location_type = 2131689606;
            
            public const int select_tinnitus_type = 2131689757;
            
            public const int settings_activity_toolbar = 2131689624;
            
            public const int settings_content_frame = 2131689625;
            
            public const int setup_activity_toolbar = 2131689603;
            
            public const int shortcut = 2131689576;
            
            public const int showCustom = 2131689504;
            
            public const int showHome = 2131689505;
            
            public const int showTitle = 2131689506;
            
            public const int show_both_label = 2131689758;
            
            public const int slidepad_background = 2131689992;
            
            public const int slidepad_text = 2131689993;
            
            public const int smallLabel = 2131689640;
            
            public const int snackbar_action = 2131689645;
            
            public const int snackbar_text = 2131689644;
            
            public const int snap = 2131689529;
            
            public const int soundSpace_background = 2131689743;
            
            public const int soundSpace_lines = 2131689744;
            
            public const int soundspace_start = 2131689999;
            
            public const int soundspace_startscreen_center = 2131689995;
            
            public const int soundspace_topbar = 2131689740;
            
            public const int spacer = 2131689560;
            
            public const int split_action_bar = 2131689480;
            
            public const int src_atop = 2131689511;
            
            public const int src_in = 2131689512;
            
            public const int src_over = 2131689513;
            
            public const int standard = 2131689495;
            
            public const int start = 2131689536;
            
            public const int status_bar_latest_event_content = 2131689870;
            
            public const int subText = 2131689961;
            
            public const int submenuarrow = 2131689578;
            
            public const int submit_area = 2131689595;
            
            public const int swipeable_help_pager = 2131689895;
            
            public const int swipeable_help_pager_titlestrip = 2131689896;
            
            public const int switch_set_car_memory = 2131689673;
            
            public const int switch_set_phone_memory = 2131689668;
            
            public const int switch_tinnitus_show_both_sides = 2131689759;
            
            public const int tabMode = 2131689501;
            
            public const int terrain = 2131689491;
            
            public const int text = 2131689886;
            
            public const int text2 = 2131689884;
            
            public const int textSpacerNoButtons = 2131689566;
            
            public const int textSpacerNoTitle = 2131689565;
            
            public const int textView1 = 2131689783;
            
            public const int textView5 = 2131689784;
            
            public const int textView6 = 2131689785;
            
            public const int textViewTitle = 2131689782;
            
            public const int text_headline = 2131689810;
            
            public const int text_input_password_toggle = 2131689651;
            
            public const int textinput_counter = 2131689484;
            
            public const int textinput_error = 2131689485;
            
            public const int time = 2131689876;
            
            public const int tinnitus_controls = 2131689756;
            
            public const int tinnitus_image = 2131689971;
            
            public const int tinnitus_left_label = 2131689772;
            
            public const int tinnitus_right_label = 2131689765;
            
            public const int tinnitus_select_progress = 2131689760;
            
            public const int tinnitus_speed_1_fast = 2131689771;
            
            public const int tinnitus_speed_1_medium = 2131689770;
            
            public const int tinnitus_speed_1_none = 2131689768;
            
            public const int tinnitus_speed_1_slow = 2131689769;
            
            public const int tinnitus_speed_2_fast = 2131689778;
            
            public const int tinnitus_speed_2_medium = 2131689777;
            
            public const int tinnitus_speed_2_none = 2131689775;
            
            public const int tinnitus_speed_2_slow = 2131689776;
            
            public const int tinnitus_speed_control_1 = 2131689767;
            
            public const int tinnitus_speed_control_2 = 2131689774;
            
            public const int tinnitus_speed_webview_1 = 2131689766;
            
            public const int tinnitus_speed_webview_2 = 2131689773;
            
            public const int tinnitus_view_switcher = 2131689761;
            
            public const int title = 2131689558;
            
            public const int titleDividerNoCustom = 2131689573;
            
            public const int title_bar = 2131689926;
            
            public const int title_template = 2131689571;
            
            public const int top = 2131689524;
            
            public const int topPanel = 2131689570;
            
            public const int topbar_done = 2131689742;
            
            public const int topbar_helpicon = 2131689741;
            
            public const int topbar_save = 2131689605;
            
            public const int touch_outside = 2131689642;
            
            public const int trace = 2131689932;
            
            public const int transition_current_scene = 2131689482;
            
            public const int transition_scene_layoutid_cache = 2131689483;
            
            public const int triangle = 2131689547;
            
            public const int trulink_disabled = 2131689717;
            
            public const int trulink_memory_summary = 2131689719;
            
            public const int tv_tinnitus_adjustments = 2131689755;
            
            public const int tv_tinnitus_memory_name = 2131689754;
            
            public const int underline = 2131689548;
            
            public const int up = 2131689481;
            
            public const int useLogo = 2131689507;
            
            public const int video = 2131689983;
            
            public const int view_header = 2131689813;
            
            public const int view_offset_helper = 2131689486;
            
            public const int visible = 2131690004;
            
            public const int volume_item_container = 2131689847;
            
            public const int web_update_details = 2131689817;
            
            public const int web_view_activity_toolbar = 2131689627;
            
            public const int web_view_content_frame = 2131689628;
            
            public const int whats_new_layout = 2131689781;
            
            public const int wide = 2131689496;
            
            public const int withText = 2131689522;
            
            public const int wrap_content = 2131689514;
            
            public const int wrapper_attachments = 2131689801;
            
            public const int wrapper_feedback = 2131689796;
            
            public const int wrapper_feedback_scroll = 2131689795;
            
            public const int wrapper_messages = 2131689804;
            
            public const int wrapper_messages_buttons = 2131689806;
            
            static Id() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            private Id() {
            }
            // Used by the code and its resources; added by hand, with new ids in this type's range.
            
            public const int Button = 2131690019;
            
            public const int CaretRight = 2131690020;
            
            public const int ComboButton = 2131690021;
            
            public const int Connect = 2131690022;
            
            public const int DemoPoweredByText = 2131690023;
            
            public const int DeviceScroll = 2131690024;
            
            public const int EditText = 2131690025;
            
            public const int FakeOverlay = 2131690026;
            
            public const int HeaderNoiseManagement = 2131690027;
            
            public const int NoBondedDevicesFound = 2131690028;
            
            public const int NoiseManagement = 2131690029;
            
            public const int SoundspaceStartUI = 2131690030;
            
            public const int TextView = 2131690031;
            
            public const int TextView_Name = 2131690032;
            
            public const int appdrawer_memory_summary = 2131690033;
            
            public const int appdrawer_settings = 2131690034;
            
            public const int autoMemChg = 2131690035;
            
            public const int back_button = 2131690036;
            
            public const int beaconId = 2131690037;
            
            public const int beaconListView = 2131690038;
            
            public const int beaconMemoryName = 2131690039;
            
            public const int beaconMinor = 2131690040;
            
            public const int beaconSwipeRefresh = 2131690041;
            
            public const int btle_device_custom_tv = 2131690042;
            
            public const int btle_device_selection = 2131690043;
            
            public const int callout_aid_connected = 2131690044;
            
            public const int callout_aid_header = 2131690045;
            
            public const int callout_aid_lastlocation = 2131690046;
            
            public const int callout_aid_right_connected = 2131690047;
            
            public const int callout_aid_right_header = 2131690048;
            
            public const int cancelButton = 2131690049;
            
            public const int cancel_button = 2131690050;
            
            public const int carImageView = 2131690051;
            
            public const int car_other_memory = 2131690052;
            
            public const int car_this_memory = 2131690053;
            
            public const int change_button = 2131690054;
            
            public const int checkMark = 2131690055;
            
            public const int clear_name_button = 2131690056;
            
            public const int connected_in_car_switch = 2131690057;
            
            public const int connection_indicator_image = 2131690058;
            
            public const int connection_indicator_pb = 2131690059;
            
            public const int connection_status_container = 2131690060;
            
            public const int demo_mode_textview = 2131690061;
            
            public const int directionality_circle_all_off = 2131690062;
            
            public const int directionality_circle_all_on = 2131690063;
            
            public const int doneButton = 2131690064;
            
            public const int drawer_handler_button = 2131690065;
            
            public const int firmwareupgradebuttoncontainer = 2131690066;
            
            public const int firmwareupgrademessage = 2131690067;
            
            public const int firmwareupgradepopupicon = 2131690068;
            
            public const int firmwareupgradetitle = 2131690069;
            
            public const int fitting_speed_left_slider = 2131690070;
            
            public const int fitting_speed_right_slider = 2131690071;
            
            public const int fragment = 2131690072;
            
            public const int fragmentBottomInclude = 2131690073;
            
            public const int fragmentTopInclude = 2131690074;
            
            public const int fragment_placeholder = 2131690075;
            
            public const int fullscreen_container_bl = 2131690076;
            
            public const int headerBarView = 2131690077;
            
            public const int hearing_aid_list = 2131690078;
            
            public const int hearing_aid_progress = 2131690079;
            
            public const int helpButton = 2131690080;
            
            public const int imageViewPoweredBy = 2131690081;
            
            public const int infoButton = 2131690082;
            
            public const int launch = 2131690083;
            
            public const int layersImageButton = 2131690084;
            
            public const int layout = 2131690085;
            
            public const int lblCurrentMemory = 2131690086;
            
            public const int leftArrow = 2131690087;
            
            public const int leftVolumeSlider = 2131690088;
            
            public const int left_connection_status = 2131690089;
            
            public const int levelCircle = 2131690090;
            
            public const int levelCircleBackground = 2131690091;
            
            public const int logo = 2131690092;
            
            public const int map = 2131690093;
            
            public const int mapContainer = 2131690094;
            
            public const int mapFragmentContainer = 2131690095;
            
            public const int mapLayoutContainer = 2131690096;
            
            public const int mapOverlayContainer = 2131690097;
            
            public const int mapTypeButton = 2131690098;
            
            public const int map_balloon_snippet = 2131690099;
            
            public const int map_balloon_title = 2131690100;
            
            public const int map_hub_root = 2131690101;
            
            public const int map_name_box = 2131690102;
            
            public const int maptypebutton = 2131690103;
            
            public const int memoryListCheckbox = 2131690104;
            
            public const int memoryListCheckboxHolder = 2131690105;
            
            public const int memoryListEditButton = 2131690106;
            
            public const int memoryListItemName = 2131690107;
            
            public const int memoryListLeftTV = 2131690108;
            
            public const int memoryListProgressSpinner = 2131690109;
            
            public const int memoryListRightTV = 2131690110;
            
            public const int memoryName = 2131690111;
            
            public const int memoryOptionBtn = 2131690112;
            
            public const int memoryOptionImage = 2131690113;
            
            public const int memorySummaryDetailViewHolder = 2131690114;
            
            public const int memorySummaryDetailViewSwitcher = 2131690115;
            
            public const int memory_list_item_textview = 2131690116;
            
            public const int memory_option = 2131690117;
            
            public const int menu_my_locations = 2131690118;
            
            public const int middlebutton = 2131690119;
            
            public const int moveToLocationButton = 2131690120;
            
            public const int moveToPinButton = 2131690121;
            
            public const int musicImageView = 2131690122;
            
            public const int mute_button = 2131690123;
            
            public const int nameTextView = 2131690124;
            
            public const int next = 2131690125;
            
            public const int noiseInfoButton = 2131690126;
            
            public const int noiseLevel1 = 2131690127;
            
            public const int noiseLevel2 = 2131690128;
            
            public const int noiseLevel3 = 2131690129;
            
            public const int noiseLevel4 = 2131690130;
            
            public const int noiseManageInfo = 2131690131;
            
            public const int noiseManageInfoLower = 2131690132;
            
            public const int noiseManageTitle = 2131690133;
            
            public const int noiseManagementViewPager = 2131690134;
            
            public const int noisePlaceholder = 2131690135;
            
            public const int noiseProgress = 2131690136;
            
            public const int noiseSettingsSwitch = 2131690137;
            
            public const int noiseVideoView = 2131690138;
            
            public const int noise_control_button = 2131690139;
            
            public const int noisemgmt_page_title = 2131690140;
            
            public const int notification_bottom_left = 2131690141;
            
            public const int notification_bottom_middle = 2131690142;
            
            public const int notification_volume_down = 2131690143;
            
            public const int notification_volume_up = 2131690144;
            
            public const int on_this_phone_switch = 2131690145;
            
            public const int overlayContainer = 2131690146;
            
            public const int phoneImageView = 2131690147;
            
            public const int phone_selected_memory = 2131690148;
            
            public const int phone_this_memory = 2131690149;
            
            public const int proggressBar = 2131690150;
            
            public const int progress_bar = 2131690151;
            
            public const int pulse_image = 2131690152;
            
            public const int removePinButton = 2131690153;
            
            public const int rightArrow = 2131690154;
            
            public const int rightVolumeSlider = 2131690155;
            
            public const int right_connection_status = 2131690156;
            
            public const int save_button = 2131690157;
            
            public const int search_bar_background = 2131690158;
            
            public const int search_bar_container = 2131690159;
            
            public const int search_bar_foreground = 2131690160;
            
            public const int search_indicator = 2131690161;
            
            public const int search_status = 2131690162;
            
            public const int side_text = 2131690163;
            
            public const int slider = 2131690164;
            
            public const int soundSpaceContainer = 2131690165;
            
            public const int soundspaceStartButton = 2131690166;
            
            public const int soundspaceStartProgress = 2131690167;
            
            public const int stereoPad = 2131690168;
            
            public const int stupidEffingOrb = 2131690169;
            
            public const int summaryList = 2131690170;
            
            public const int summary_name = 2131690171;
            
            public const int tab_layout = 2131690172;
            
            public const int tinnituh_show_both = 2131690173;
            
            public const int tinnitusChoicesSpinner = 2131690174;
            
            public const int tinnitusImageView = 2131690175;
            
            public const int tinnitusSideSwitch = 2131690176;
            
            public const int tinnitus_current_tinnitus_right_textView = 2131690177;
            
            public const int tinnitus_disabled_view = 2131690178;
            
            public const int tinnitus_progressBar = 2131690179;
            
            public const int tinnitus_side_layout_1 = 2131690180;
            
            public const int tinnitus_side_layout_1_option_fast = 2131690181;
            
            public const int tinnitus_side_layout_1_option_medium = 2131690182;
            
            public const int tinnitus_side_layout_1_option_none = 2131690183;
            
            public const int tinnitus_side_layout_1_option_slow = 2131690184;
            
            public const int tinnitus_side_layout_2 = 2131690185;
            
            public const int tinnitus_side_layout_2_option_fast = 2131690186;
            
            public const int tinnitus_side_layout_2_option_medium = 2131690187;
            
            public const int tinnitus_side_layout_2_option_none = 2131690188;
            
            public const int tinnitus_side_layout_2_option_slow = 2131690189;
            
            public const int tinnitus_side_webview_layout_1 = 2131690190;
            
            public const int tinnitus_side_webview_layout_2 = 2131690191;
            
            public const int tinnitus_slider = 2131690192;
            
            public const int tinnitus_viewswitcher = 2131690193;
            
            public const int tinnitush_current_tinnitus_left_textView = 2131690194;
            
            public const int toolbar = 2131690195;
            
            public const int trulinkList = 2131690196;
            
            public const int trulink_name = 2131690197;
            
            public const int trulink_progress = 2131690198;
            
            public const int trulinkbtnoverlay = 2131690199;
            
            public const int txt_info_noisemgmt = 2131690200;
            
            public const int version_text = 2131690201;
            
            public const int viewpager = 2131690202;
            
            public const int volumedown = 2131690203;
            
            public const int volumeup = 2131690204;
            
            public const int webview = 2131690205;
            
            public const int whatIsBeaconButton = 2131690206;
            
        }
        
        public class Integer {
            
            public const int abc_config_activityDefaultDur = 2131623940;
            
            public const int abc_config_activityShortDur = 2131623941;
            
            public const int app_bar_elevation_anim_duration = 2131623945;
            
            public const int bottom_sheet_slide_duration = 2131623946;
            
            public const int cancel_button_image_alpha = 2131623942;
            
            public const int default_circle_indicator_orientation = 2131623949;
            
            public const int default_title_indicator_footer_indicator_style = 2131623950;
            
            public const int default_title_indicator_line_position = 2131623951;
            
            public const int default_underline_indicator_fade_delay = 2131623952;
            
            public const int default_underline_indicator_fade_length = 2131623953;
            
            public const int design_snackbar_text_max_lines = 2131623944;
            
            public const int google_play_services_version = 2131623936;
            
            public const int hide_password_duration = 2131623947;
            
            public const int mr_controller_volume_group_list_animation_duration_ms = 2131623937;
            
            public const int mr_controller_volume_group_list_fade_in_duration_ms = 2131623938;
            
            public const int mr_controller_volume_group_list_fade_out_duration_ms = 2131623939;
            
            public const int show_password_duration = 2131623948;
            
            public const int status_bar_notification_info_maxnum = 2131623943;
            
            static Integer() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            private Integer() {
            }
        }
        
        public class Interpolator {
            
            public const int mr_fast_out_slow_in = 2131165184;
            
            public const int mr_linear_out_slow_in = 2131165185;
            
            static Interpolator() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            private Interpolator() {
            }
        }
        
        public partial class Animation {
            
            // Used by the code and its resources; added by hand, with new ids in this type's range.
            
            public const int abc_grow_fade_in_from_bottom = 2131034112;
            
            public const int abc_shrink_fade_out_from_bottom = 2131034113;
            
            public const int directionality_intro_dynamic_animation = 2131034114;
            
            public const int pulse = 2131034115;
            
            static Animation() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            private Animation() {
            }
        }
        
        public partial class Array {
            
            // Used by the code and its resources; added by hand, with new ids in this type's range.
            
            public const int tinnitus_fragment_choices = 2131361792;
            
            static Array() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            private Array() {
            }
        }
        
        public partial class Attribute {
            
            // Used by the code and its resources; added by hand, with new ids in this type's range.
            
            public const int comboText = 2130771968;
            
            public const int comboTextButton = 2130771969;
            
            public const int isTinnitus = 2130771970;
            
            static Attribute() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            private Attribute() {
            }
        }
        
        public partial class Color {
            
            // Used by the code and its resources; added by hand, with new ids in this type's range.
            
            public const int Orange = 2131492864;
            
            public const int OrangeAlt = 2131492865;
            
            public const int SettingsBlue = 2131492866;
            
            public const int black = 2131492867;
            
            public const int blue = 2131492868;
            
            public const int blue_vol = 2131492869;
            
            public const int bluebutton = 2131492870;
            
            public const int brandGray1 = 2131492871;
            
            public const int pale_grey = 2131492872;
            
            public const int partner_coachmark_text = 2131492873;
            
            public const int red = 2131492874;
            
            public const int transparentWhite = 2131492875;
            
            public const int white = 2131492876;
            
            public const int whitePure = 2131492877;
            
            public const int xf_app_common_lightblue = 2131492878;
            
            public const int xf_black = 2131492879;
            
            public const int zenroviogrey = 2131492880;
            
            static Color() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            private Color() {
            }
        }
        
        public partial class Styleable {
            
            // Used by the code and its resources; added by hand, with new ids in this type's range.
            
            public static int[] combobutton = new int[] {
                    2130771968,
                    2130771969};
            
            public const int combobutton_comboText = 0;
            
            public const int combobutton_comboTextButton = 1;
            
            public static int[] slidepad = new int[] {
                    2130771970};
            
            public const int slidepad_isTinnitus = 0;
            
            static Styleable() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            private Styleable() {
            }
        }
        
        // Gives the library resource classes compiled into the app (Coachmarks, evlaLio.Common) the app's
        // values for the resources they use, as the generated designer does; ResourceIdManager calls it.
        public static void UpdateIdValues() {
            global::Coachmarks.Google.Resource.Color.black = global::AndroidApp.Resource.Color.black;
            global::Coachmarks.Google.Resource.Id.indicator = global::AndroidApp.Resource.Id.indicator;
            global::Coachmarks.Google.Resource.Id.pager = global::AndroidApp.Resource.Id.pager;
            global::Coachmarks.Google.Resource.Layout.CoachmarkActivityLayout = global::AndroidApp.Resource.Layout.CoachmarkActivityLayout;
            global::Coachmarks.Google.Resource.Style.Theme_Transparent = global::AndroidApp.Resource.Style.Theme_Transparent;
            global::evlaLio.Common.Android.Resource.String.cancel = global::AndroidApp.Resource.String.cancel;
            global::evlaLio.Common.Android.Resource.String.ok = global::AndroidApp.Resource.String.ok;
        }
    }
}
#pragma warning restore 1591
