namespace Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.Resources;

using System.Globalization;
using System.Reflection;
using System.Resources;

public static class Strings
{
    private const string ResourceManagerBaseName = "Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.Resources.Strings";

    private static readonly ResourceManager Resources = new(
        ResourceManagerBaseName,
        typeof(Strings).GetTypeInfo().Assembly);

    public static CultureInfo? Culture { get; set; }

    private static string Get(string key) =>
        Resources.GetString(key, Culture ?? CultureInfo.CurrentUICulture) ?? key;

    public static string App_Title => Get("App_Title");
    public static string App_TitleShort => Get("App_TitleShort");
    public static string Splash_LoadingSettings => Get("Splash_LoadingSettings");
    public static string Splash_BuildingServices => Get("Splash_BuildingServices");
    public static string Splash_InitializingDatabase => Get("Splash_InitializingDatabase");
    public static string Splash_CreatingMainWindow => Get("Splash_CreatingMainWindow");
    public static string Splash_Ready => Get("Splash_Ready");
    public static string Splash_StartupFailed_Format => Get("Splash_StartupFailed_Format");

    public static string Pull_Title => Get("Pull_Title");
    public static string Pull_Subtitle => Get("Pull_Subtitle");
    public static string Pull_NowButton => Get("Pull_NowButton");
    public static string Pull_DoneButton => Get("Pull_DoneButton");
    public static string Pull_LastCategoriesSynced => Get("Pull_LastCategoriesSynced");
    public static string Pull_LastOrdersSynced => Get("Pull_LastOrdersSynced");
    public static string Pull_LastRunFinished => Get("Pull_LastRunFinished");
    public static string Pull_NeverSynced => Get("Pull_NeverSynced");
    public static string Pull_Report_Format => Get("Pull_Report_Format");
    public static string Pull_Error_Format => Get("Pull_Error_Format");
    public static string Pull_ForceFullToggle => Get("Pull_ForceFullToggle");
    public static string Pull_ForceFullTooltip => Get("Pull_ForceFullTooltip");

    public static string Home_PullFromShop_Title => Get("Home_PullFromShop_Title");
    public static string Home_PullFromShop_Subtitle => Get("Home_PullFromShop_Subtitle");
    public static string Home_StartBatch_Title => Get("Home_StartBatch_Title");
    public static string Home_StartBatch_Subtitle => Get("Home_StartBatch_Subtitle");
    public static string Home_OpenQueue_Title => Get("Home_OpenQueue_Title");
    public static string Home_OpenQueue_Subtitle => Get("Home_OpenQueue_Subtitle");

    public static string Chrome_SyncBadge_Format => Get("Chrome_SyncBadge_Format");
    public static string Chrome_Settings_Tooltip => Get("Chrome_Settings_Tooltip");
    public static string Chrome_Update_Tooltip => Get("Chrome_Update_Tooltip");

    public static string Action_Back => Get("Action_Back");
    public static string Action_Next => Get("Action_Next");
    public static string Action_Cancel => Get("Action_Cancel");
    public static string Action_Finish => Get("Action_Finish");
    public static string Action_Close => Get("Action_Close");
    public static string Action_Refresh => Get("Action_Refresh");
    public static string Action_Search => Get("Action_Search");
    public static string Action_SelectAll => Get("Action_SelectAll");
    public static string Action_DeselectAll => Get("Action_DeselectAll");

    public static string Wizard_Step1_Title => Get("Wizard_Step1_Title");
    public static string Wizard_Step2_Title => Get("Wizard_Step2_Title");
    public static string Wizard_Step3_Title => Get("Wizard_Step3_Title");
    public static string Wizard_Step4_Title => Get("Wizard_Step4_Title");
    public static string Wizard_Step5_Title => Get("Wizard_Step5_Title");
    public static string Wizard_SelectionSummary_Format => Get("Wizard_SelectionSummary_Format");

    public static string Wizard_Step1_DateRange => Get("Wizard_Step1_DateRange");
    public static string Wizard_Step1_Categories => Get("Wizard_Step1_Categories");
    public static string Wizard_Step1_CategorySearch_Watermark => Get("Wizard_Step1_CategorySearch_Watermark");
    public static string Wizard_Step1_Variants => Get("Wizard_Step1_Variants");
    public static string Wizard_Step1_AddVariant => Get("Wizard_Step1_AddVariant");
    public static string Wizard_Step1_VariantsNote => Get("Wizard_Step1_VariantsNote");
    public static string Wizard_Step1_LoadingTaxonomies => Get("Wizard_Step1_LoadingTaxonomies");
    public static string Wizard_Step1_TaxonomiesError_Format => Get("Wizard_Step1_TaxonomiesError_Format");
    public static string Wizard_Step1_Col_OrderNo => Get("Wizard_Step1_Col_OrderNo");
    public static string Wizard_Step1_Col_Customer => Get("Wizard_Step1_Col_Customer");
    public static string Wizard_Step1_Col_Created => Get("Wizard_Step1_Col_Created");
    public static string Wizard_Step1_Col_ItemCount => Get("Wizard_Step1_Col_ItemCount");

    public static string Wizard_Step2_Col_Product => Get("Wizard_Step2_Col_Product");
    public static string Wizard_Step2_Col_Variant => Get("Wizard_Step2_Col_Variant");
    public static string Wizard_Step2_Col_Sku => Get("Wizard_Step2_Col_Sku");
    public static string Wizard_Step2_Col_Category => Get("Wizard_Step2_Col_Category");
    public static string Wizard_Step2_Col_Status => Get("Wizard_Step2_Col_Status");
    public static string Wizard_Step2_StatusSummary_Format => Get("Wizard_Step2_StatusSummary_Format");

    public static string Wizard_Step3_SearchRoots => Get("Wizard_Step3_SearchRoots");
    public static string Wizard_Step3_NoSearchRoots => Get("Wizard_Step3_NoSearchRoots");
    public static string Wizard_Step3_RefreshIndex => Get("Wizard_Step3_RefreshIndex");
    public static string Wizard_Step3_RefreshRows => Get("Wizard_Step3_RefreshRows");
    public static string Wizard_Step3_AddSearchRoot => Get("Wizard_Step3_AddSearchRoot");
    public static string Wizard_Step3_EditSearchRoot => Get("Wizard_Step3_EditSearchRoot");
    public static string Wizard_Step3_RemoveSearchRoot => Get("Wizard_Step3_RemoveSearchRoot");
    public static string Wizard_Step3_DoubleClickHint => Get("Wizard_Step3_DoubleClickHint");
    public static string Wizard_Step3_ManualPickTitle => Get("Wizard_Step3_ManualPickTitle");
    public static string Wizard_Step3_Col_Format => Get("Wizard_Step3_Col_Format");

    public static string Wizard_Step3_Resolve_Fetching => Get("Wizard_Step3_Resolve_Fetching");
    public static string Wizard_Step3_Resolve_FetchingPage_Format => Get("Wizard_Step3_Resolve_FetchingPage_Format");
    public static string Wizard_Step3_Resolve_FetchedCount_Format => Get("Wizard_Step3_Resolve_FetchedCount_Format");
    public static string Wizard_Step3_Resolve_FetchingPerOrder_Format => Get("Wizard_Step3_Resolve_FetchingPerOrder_Format");
    public static string Wizard_Step3_Resolve_Pairing_Format => Get("Wizard_Step3_Resolve_Pairing_Format");
    public static string Wizard_Step3_FindReplace_Title => Get("Wizard_Step3_FindReplace_Title");
    public static string Wizard_Step3_FindReplace_Find => Get("Wizard_Step3_FindReplace_Find");
    public static string Wizard_Step3_FindReplace_Replace => Get("Wizard_Step3_FindReplace_Replace");
    public static string Wizard_Step3_FindReplace_InStem => Get("Wizard_Step3_FindReplace_InStem");
    public static string Wizard_Step3_FindReplace_InResolved => Get("Wizard_Step3_FindReplace_InResolved");
    public static string Wizard_Step3_FindReplace_Apply => Get("Wizard_Step3_FindReplace_Apply");
    public static string Wizard_Step3_FindReplace_Mode => Get("Wizard_Step3_FindReplace_Mode");
    public static string Wizard_Step3_FindReplace_All => Get("Wizard_Step3_FindReplace_All");
    public static string Wizard_Step3_FindReplace_First => Get("Wizard_Step3_FindReplace_First");
    public static string Wizard_Step3_FindReplace_Direction => Get("Wizard_Step3_FindReplace_Direction");
    public static string Wizard_Step3_FindReplace_Direction_LR_Tooltip => Get("Wizard_Step3_FindReplace_Direction_LR_Tooltip");
    public static string Wizard_Step3_FindReplace_Direction_RL_Tooltip => Get("Wizard_Step3_FindReplace_Direction_RL_Tooltip");
    public static string Wizard_Step3_FindReplace_UsePatterns => Get("Wizard_Step3_FindReplace_UsePatterns");
    public static string Wizard_Step3_FindReplace_DirectionDisabledTip => Get("Wizard_Step3_FindReplace_DirectionDisabledTip");
    public static string Wizard_Step3_FindReplace_AtEdge_Start => Get("Wizard_Step3_FindReplace_AtEdge_Start");
    public static string Wizard_Step3_FindReplace_AtEdge_End => Get("Wizard_Step3_FindReplace_AtEdge_End");
    public static string Wizard_Step3_FindReplace_AtEdge_Generic => Get("Wizard_Step3_FindReplace_AtEdge_Generic");
    public static string Wizard_Step3_FindReplace_AtEdge_Tooltip => Get("Wizard_Step3_FindReplace_AtEdge_Tooltip");
    public static string Wizard_Step3_Undo => Get("Wizard_Step3_Undo");
    public static string Wizard_Step3_Undo_Tooltip_Format => Get("Wizard_Step3_Undo_Tooltip_Format");
    public static string Wizard_Step3_Undo_FindReplace => Get("Wizard_Step3_Undo_FindReplace");
    public static string Wizard_Step3_Undo_RegenerateStem => Get("Wizard_Step3_Undo_RegenerateStem");
    public static string Wizard_Step3_Undo_ManualEdit => Get("Wizard_Step3_Undo_ManualEdit");
    public static string Wizard_Step3_Undo_ManualPick => Get("Wizard_Step3_Undo_ManualPick");
    public static string Wizard_Step3_RegenerateStem => Get("Wizard_Step3_RegenerateStem");
    public static string Wizard_Step3_RegenerateStem_Tooltip => Get("Wizard_Step3_RegenerateStem_Tooltip");
    public static string Wizard_Step3_RegenerateStem_Result_Format => Get("Wizard_Step3_RegenerateStem_Result_Format");
    public static string Wizard_Step3_FindReplace_Test => Get("Wizard_Step3_FindReplace_Test");
    public static string Wizard_Step3_Preview_Title => Get("Wizard_Step3_Preview_Title");
    public static string Wizard_Step3_Preview_Apply => Get("Wizard_Step3_Preview_Apply");
    public static string Wizard_Step3_Preview_Close => Get("Wizard_Step3_Preview_Close");
    public static string Wizard_Step3_Preview_NoChanges => Get("Wizard_Step3_Preview_NoChanges");
    public static string Wizard_Step3_Preview_HeaderSummary_Format => Get("Wizard_Step3_Preview_HeaderSummary_Format");
    public static string Wizard_Step3_Preview_Col_Row => Get("Wizard_Step3_Preview_Col_Row");
    public static string Wizard_Step3_Preview_Col_Column => Get("Wizard_Step3_Preview_Col_Column");
    public static string Wizard_Step3_Preview_Col_OldValue => Get("Wizard_Step3_Preview_Col_OldValue");
    public static string Wizard_Step3_Preview_Col_NewValue => Get("Wizard_Step3_Preview_Col_NewValue");
    public static string Wizard_Step3_FindReplace_PatternError_Format => Get("Wizard_Step3_FindReplace_PatternError_Format");
    public static string Wizard_Step3_FindReplace_PatternsHelp => Get("Wizard_Step3_FindReplace_PatternsHelp");
    public static string Wizard_Step3_FindReplace_PatternsHelp_Title => Get("Wizard_Step3_FindReplace_PatternsHelp_Title");
    public static string Wizard_Step3_Validate => Get("Wizard_Step3_Validate");
    public static string Wizard_Step3_Validating => Get("Wizard_Step3_Validating");
    public static string Wizard_Step3_Col_Stem => Get("Wizard_Step3_Col_Stem");
    public static string Wizard_Step3_Col_Resolved => Get("Wizard_Step3_Col_Resolved");
    public static string Wizard_Step3_Col_State => Get("Wizard_Step3_Col_State");
    public static string Wizard_Step3_Col_Qty => Get("Wizard_Step3_Col_Qty");
    public static string Wizard_Step3_StateSummary_Format => Get("Wizard_Step3_StateSummary_Format");

    public static string MatchState_Matched => Get("MatchState_Matched");
    public static string MatchState_MissingThumb => Get("MatchState_MissingThumb");
    public static string MatchState_MissingRaw => Get("MatchState_MissingRaw");
    public static string MatchState_Ambiguous => Get("MatchState_Ambiguous");
    public static string MatchState_AlreadyStaged => Get("MatchState_AlreadyStaged");

    public static string Wizard_Step4_OutputRoot => Get("Wizard_Step4_OutputRoot");
    public static string Wizard_Step4_OutputRoot_BrowseTip => Get("Wizard_Step4_OutputRoot_BrowseTip");
    public static string Wizard_Step4_PickOutputRoot => Get("Wizard_Step4_PickOutputRoot");
    public static string Wizard_Step4_OutputRoot_Changed_Format => Get("Wizard_Step4_OutputRoot_Changed_Format");
    public static string Wizard_Step4_StageButton => Get("Wizard_Step4_StageButton");
    public static string Wizard_Step4_ExportLabelsButton => Get("Wizard_Step4_ExportLabelsButton");
    public static string Wizard_Step4_Progress_Copying_Format => Get("Wizard_Step4_Progress_Copying_Format");
    public static string Wizard_Step4_Progress_BumpingOrders_Format => Get("Wizard_Step4_Progress_BumpingOrders_Format");
    public static string Wizard_Step4_BumpDone_Format => Get("Wizard_Step4_BumpDone_Format");
    public static string Wizard_Step4_Cancel => Get("Wizard_Step4_Cancel");
    public static string Wizard_Step4_Cancelled_Format => Get("Wizard_Step4_Cancelled_Format");
    public static string Wizard_Step4_Counters_Format => Get("Wizard_Step4_Counters_Format");
    public static string Wizard_Step4_Col_Source => Get("Wizard_Step4_Col_Source");
    public static string Wizard_Step4_Col_Ordinal => Get("Wizard_Step4_Col_Ordinal");
    public static string Wizard_Step4_Col_Destination => Get("Wizard_Step4_Col_Destination");
    public static string Wizard_Step4_Col_Error => Get("Wizard_Step4_Col_Error");
    public static string Wizard_Step4_DoneFormat => Get("Wizard_Step4_DoneFormat");
    public static string Wizard_Step4_NothingToStage => Get("Wizard_Step4_NothingToStage");
    public static string Wizard_Step4_StagePrompt => Get("Wizard_Step4_StagePrompt");
    public static string Wizard_Step4_Aggregations_Title => Get("Wizard_Step4_Aggregations_Title");
    public static string Wizard_Step4_Aggregations_Hint => Get("Wizard_Step4_Aggregations_Hint");
    public static string Wizard_Step4_Aggregations_Recalculate => Get("Wizard_Step4_Aggregations_Recalculate");
    public static string Wizard_Step4_Aggregations_PreviewEmpty => Get("Wizard_Step4_Aggregations_PreviewEmpty");
    public static string Wizard_Step4_Aggregation_ProductCategoryParent => Get("Wizard_Step4_Aggregation_ProductCategoryParent");
    public static string Wizard_Step4_Aggregation_ProductCategory => Get("Wizard_Step4_Aggregation_ProductCategory");
    public static string Wizard_Step4_Aggregation_Order => Get("Wizard_Step4_Aggregation_Order");
    public static string Wizard_Step4_Aggregation_Format => Get("Wizard_Step4_Aggregation_Format");
    public static string Wizard_Step4_NothingToLabel => Get("Wizard_Step4_NothingToLabel");
    public static string Wizard_Step4_ExportingLabels => Get("Wizard_Step4_ExportingLabels");
    public static string Wizard_Step4_Error_Format => Get("Wizard_Step4_Error_Format");

    public static string StageState_Staged => Get("StageState_Staged");
    public static string StageState_AlreadyStaged => Get("StageState_AlreadyStaged");
    public static string StageState_HashMismatch => Get("StageState_HashMismatch");
    public static string StageState_Failed => Get("StageState_Failed");

    public static string Wizard_Step5_TemplatePreview => Get("Wizard_Step5_TemplatePreview");
    public static string Wizard_Step5_Summary_Format => Get("Wizard_Step5_Summary_Format");
    public static string Wizard_Step5_Destination => Get("Wizard_Step5_Destination");
    public static string Wizard_Step5_SaveAs => Get("Wizard_Step5_SaveAs");
    public static string Wizard_Step5_ExportButton => Get("Wizard_Step5_ExportButton");
    public static string Wizard_Step5_SkipButton => Get("Wizard_Step5_SkipButton");
    public static string Wizard_Step5_Skipped => Get("Wizard_Step5_Skipped");
    public static string Wizard_Step5_NothingToExport => Get("Wizard_Step5_NothingToExport");
    public static string Wizard_Step5_LabelExport_Success_Format => Get("Wizard_Step5_LabelExport_Success_Format");
    public static string Wizard_Step5_LabelExport_Error_Format => Get("Wizard_Step5_LabelExport_Error_Format");
    public static string Wizard_Step5_Aggregation_Title => Get("Wizard_Step5_Aggregation_Title");
    public static string Wizard_Step5_Aggregation_Hint => Get("Wizard_Step5_Aggregation_Hint");
    public static string Wizard_Step5_Aggregation_AllInOne => Get("Wizard_Step5_Aggregation_AllInOne");
    public static string Wizard_Step5_Aggregation_ByProductCategoryParent => Get("Wizard_Step5_Aggregation_ByProductCategoryParent");
    public static string Wizard_Step5_Aggregation_ByProductCategory => Get("Wizard_Step5_Aggregation_ByProductCategory");
    public static string Wizard_Step5_DestinationTemplate => Get("Wizard_Step5_DestinationTemplate");
    public static string Wizard_Step5_DestinationTemplate_Tip => Get("Wizard_Step5_DestinationTemplate_Tip");
    public static string Wizard_Step5_DestinationSample_Format => Get("Wizard_Step5_DestinationSample_Format");
    public static string Wizard_Step5_LabelExport_Batch_Success_Format => Get("Wizard_Step5_LabelExport_Batch_Success_Format");

    public static string Wizard_Step5_Presets => Get("Wizard_Step5_Presets");
    public static string Wizard_Step5_Preset_SingleNoTimestamp => Get("Wizard_Step5_Preset_SingleNoTimestamp");
    public static string Wizard_Step5_Preset_Default => Get("Wizard_Step5_Preset_Default");
    public static string Wizard_Step5_Preset_ParentFolder => Get("Wizard_Step5_Preset_ParentFolder");
    public static string Wizard_Step5_ParentNone => Get("Wizard_Step5_ParentNone");

    public static string PrintStatus_PendingPrint => Get("PrintStatus_PendingPrint");
    public static string PrintStatus_InPrint => Get("PrintStatus_InPrint");
    public static string PrintStatus_DonePrint => Get("PrintStatus_DonePrint");
    public static string PrintStatus_SkipPrint => Get("PrintStatus_SkipPrint");

    public static string InPrintQueue_Title => Get("InPrintQueue_Title");
    public static string InPrintQueue_Col_StagedAt => Get("InPrintQueue_Col_StagedAt");
    public static string InPrintQueue_MarkDone => Get("InPrintQueue_MarkDone");
    public static string InPrintQueue_MarkSkip => Get("InPrintQueue_MarkSkip");
    public static string InPrintQueue_SyncToShop => Get("InPrintQueue_SyncToShop");
    public static string InPrintQueue_BackToHome => Get("InPrintQueue_BackToHome");
    public static string InPrintQueue_NoSelection => Get("InPrintQueue_NoSelection");
    public static string InPrintQueue_Marked_Format => Get("InPrintQueue_Marked_Format");
    public static string InPrintQueue_SyncDone_Format => Get("InPrintQueue_SyncDone_Format");
    public static string InPrintQueue_SyncError_Format => Get("InPrintQueue_SyncError_Format");

    public static string SyncPanel_Title => Get("SyncPanel_Title");
    public static string SyncPanel_Filter_Watermark => Get("SyncPanel_Filter_Watermark");
    public static string SyncPanel_Summary_Format => Get("SyncPanel_Summary_Format");
    public static string SyncPanel_DrainButton => Get("SyncPanel_DrainButton");
    public static string SyncPanel_Retry => Get("SyncPanel_Retry");
    public static string SyncPanel_Drain_Done_Format => Get("SyncPanel_Drain_Done_Format");
    public static string SyncPanel_Drain_Error_Format => Get("SyncPanel_Drain_Error_Format");
    public static string SyncState_Pending => Get("SyncState_Pending");
    public static string SyncState_InFlight => Get("SyncState_InFlight");
    public static string SyncState_Succeeded => Get("SyncState_Succeeded");
    public static string SyncState_Failed => Get("SyncState_Failed");
    public static string SyncState_Cancelled => Get("SyncState_Cancelled");

    public static string Update_DialogTitle => Get("Update_DialogTitle");
    public static string Update_Installed => Get("Update_Installed");
    public static string Update_Latest => Get("Update_Latest");
    public static string Update_DownloadSize => Get("Update_DownloadSize");
    public static string Update_ReleaseNotesNote => Get("Update_ReleaseNotesNote");
    public static string Update_CheckButton => Get("Update_CheckButton");
    public static string Update_DownloadButton => Get("Update_DownloadButton");
    public static string Update_InstallButton => Get("Update_InstallButton");
    public static string Update_StatusHeader => Get("Update_StatusHeader");
    public static string Update_ServiceUnavailable => Get("Update_ServiceUnavailable");
    public static string Update_Checking => Get("Update_Checking");
    public static string Update_CheckFailed_Format => Get("Update_CheckFailed_Format");
    public static string Update_Available_Format => Get("Update_Available_Format");
    public static string Update_UpToDate => Get("Update_UpToDate");
    public static string Update_RunCheckFirst => Get("Update_RunCheckFirst");
    public static string Update_DownloadFailed_Format => Get("Update_DownloadFailed_Format");
    public static string Update_DownloadDone => Get("Update_DownloadDone");
    public static string Update_DownloadCancelled => Get("Update_DownloadCancelled");
    public static string Update_DownloadFirst => Get("Update_DownloadFirst");
    public static string Update_InstallFailed_Format => Get("Update_InstallFailed_Format");
    public static string Update_InstallLaunched => Get("Update_InstallLaunched");
    public static string Update_Cancelling => Get("Update_Cancelling");

    public static string Settings_DialogTitle => Get("Settings_DialogTitle");
    public static string Settings_Tab_Shop => Get("Settings_Tab_Shop");
    public static string Settings_Tab_Print => Get("Settings_Tab_Print");
    public static string Settings_Tab_Update => Get("Settings_Tab_Update");
    public static string Settings_Tab_Ui => Get("Settings_Tab_Ui");
    public static string Settings_Save => Get("Settings_Save");
    public static string Settings_Revert => Get("Settings_Revert");
    public static string Settings_Saved => Get("Settings_Saved");
    public static string Settings_Reverted => Get("Settings_Reverted");
    public static string Settings_SaveFailed_Format => Get("Settings_SaveFailed_Format");
    public static string Settings_Browse => Get("Settings_Browse");
    public static string Settings_AddFolder => Get("Settings_AddFolder");
    public static string Settings_SettingsFilePath => Get("Settings_SettingsFilePath");
    public static string Settings_Shop_Enabled => Get("Settings_Shop_Enabled");
    public static string Settings_Shop_Hint => Get("Settings_Shop_Hint");
    public static string Settings_Shop_BaseUrl => Get("Settings_Shop_BaseUrl");
    public static string Settings_Shop_ApiKey => Get("Settings_Shop_ApiKey");
    public static string Settings_Shop_TimeoutSeconds => Get("Settings_Shop_TimeoutSeconds");
    public static string Settings_Print_OutputRoot => Get("Settings_Print_OutputRoot");
    public static string Settings_Print_RawSearchRoots => Get("Settings_Print_RawSearchRoots");
    public static string Settings_Print_RawSearchRoots_Hint => Get("Settings_Print_RawSearchRoots_Hint");
    public static string Settings_Print_RawExtensions => Get("Settings_Print_RawExtensions");
    public static string Settings_Print_RawExtensions_Hint => Get("Settings_Print_RawExtensions_Hint");
    public static string Settings_Print_DigitalPhotoCategories => Get("Settings_Print_DigitalPhotoCategories");
    public static string Settings_Print_DigitalPhotoCategories_Hint => Get("Settings_Print_DigitalPhotoCategories_Hint");
    public static string Settings_Print_DigitalDataFormats => Get("Settings_Print_DigitalDataFormats");
    public static string Settings_Print_DigitalDataFormats_Hint => Get("Settings_Print_DigitalDataFormats_Hint");
    public static string Settings_Print_AutoRefreshInterval => Get("Settings_Print_AutoRefreshInterval");
    public static string Settings_Print_StatusSyncInterval => Get("Settings_Print_StatusSyncInterval");
    public static string Settings_Print_LabelTemplate => Get("Settings_Print_LabelTemplate");
    public static string Settings_Print_LabelTemplate_Hint => Get("Settings_Print_LabelTemplate_Hint");
    public static string Settings_Print_LabelColumns => Get("Settings_Print_LabelColumns");
    public static string Settings_Print_LabelRows => Get("Settings_Print_LabelRows");
    public static string Settings_Print_LabelWidth => Get("Settings_Print_LabelWidth");
    public static string Settings_Print_LabelHeight => Get("Settings_Print_LabelHeight");
    public static string Settings_Update_Enabled => Get("Settings_Update_Enabled");
    public static string Settings_Update_ManifestUrl => Get("Settings_Update_ManifestUrl");
    public static string Settings_Update_CheckOnStartup => Get("Settings_Update_CheckOnStartup");
    public static string Settings_Update_AutoDownload => Get("Settings_Update_AutoDownload");
    public static string Settings_Update_CheckInterval => Get("Settings_Update_CheckInterval");
    public static string Settings_Update_HttpTimeout => Get("Settings_Update_HttpTimeout");
    public static string Settings_Ui_Language => Get("Settings_Ui_Language");
    public static string Settings_Ui_FollowOs => Get("Settings_Ui_FollowOs");
    public static string Settings_Ui_RestartHint => Get("Settings_Ui_RestartHint");
    public static string Settings_Ui_DangerZone => Get("Settings_Ui_DangerZone");
    public static string Settings_Ui_ClearDatabase => Get("Settings_Ui_ClearDatabase");
    public static string Settings_Ui_ClearDatabase_Confirm => Get("Settings_Ui_ClearDatabase_Confirm");
    public static string Settings_Ui_ClearDatabase_Description => Get("Settings_Ui_ClearDatabase_Description");
    public static string Settings_Ui_ClearDatabase_Hint => Get("Settings_Ui_ClearDatabase_Hint");
    public static string Settings_Ui_ClearDatabase_Running => Get("Settings_Ui_ClearDatabase_Running");
    public static string Settings_Ui_ClearDatabase_Done => Get("Settings_Ui_ClearDatabase_Done");
    public static string Settings_Ui_ClearDatabase_Failed_Format => Get("Settings_Ui_ClearDatabase_Failed_Format");
}
