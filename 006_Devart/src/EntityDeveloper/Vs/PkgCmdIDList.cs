/*
 * Assigns integer IDs to the package's commands and submenus, grouped into ranges by area:
 * submenus in a low range, general commands from 0x2000, the model explorer from 0x2100, the
 * diagram from 0x2200, the query editor from 0x2300, the connection explorer from 0x2401, result
 * navigation from 0x2501, and scaffolding at 0x3000. Each ID must stay unique. Because these are
 * consts copied into callers at compile time, code built against an old value keeps it until
 * rebuilt.
 */
namespace Devart.EntityDeveloper.Vs
{
	internal static class PkgCmdIDList
	{
		/// <summary>
		/// Submenu IDs share one low range, 0x5ff to 0x632, apart from the command ranges; they are
		/// not declared in numeric order, so check the whole list before picking a new one.
		/// </summary>
		public const int cmdidDiagramSubMenu = 0x61f;

		public const int cmdidShapeSubMenu = 0x620;

		public const int cmdidZoomSubMenu = 0x628;

		public const int cmdidDbExplorerViewSubMenu = 0x5ff;

		public const int cmdidModelAddSubMenu = 0x601;

		public const int cmdidModelClassScaffoldSubMenu = 0x632;

		#region Common

		/// <summary>
		/// Common commands run from 0x2000 (8192) to 0x2009 without gaps.
		/// </summary>
		public const int cmdidShowDatabaseExplorer = 0x2000;

		public const int cmdidShowModelExplorer = 0x2001;

		public const int cmdidShowDiagramOverview = 0x2002;

		public const int cmdidFindInModel = 0x2003;

		public const int cmdidShowModelSearchResults = 0x2004;

		public const int cmdidOptions = 0x2005;

		public const int cmdidHelp = 0x2006;

		public const int cmdidAbout = 0x2007;

		public const int cmdidSEContextMigrate = 0x2008;

		public const int cmdidSEContextRegenerateModels = 0x2009;

		#endregion

		#region Model explorer

		/// <summary>
		/// Model explorer IDs run 0x2100 to 0x2110 here; 0x2111 to 0x213f is not assigned in this
		/// list.
		/// </summary>
		public const int cmdidUpdateFromDatabase = 0x2100;
		public const int cmdidUpdateToDatabase = 0x2101;
		public const int cmdidGenerateDatabaseScript = 0x2102;
		public const int cmdidAddClass = 0x2103;
		public const int cmdidAddAssociation = 0x2104;
		public const int cmdidAddInheritance = 0x2105;
		public const int cmdidAddMethod = 0x2106;
		public const int cmdidAddComplexType = 0x2107;
		public const int cmdidAddEnumType = 0x2108;
		public const int cmdidAddNote = 0x2109;
		public const int cmdidAddStamp = 0x210a;
		public const int cmdidAddDiagram = 0x210b;
		public const int cmdidAddTemplate = 0x210c;
		public const int cmdidValidateModel = 0x210d;
		public const int cmdidModelSettings = 0x210e;
		public const int cmdidRetrieveData = 0x210f;
		public const int cmdidRegenerateStorage = 0x2110;
		/// <summary>
		/// A second block starts at 0x2140 and continues without gaps to 0x2165 (8549).
		/// </summary>
		public const int cmdidAddProperty = 0x2140;
		public const int cmdidAddRelation = 0x2141;
		public const int cmdidAddEnumMember = 0x2142;
		public const int cmdidRename = 0x2143;
		public const int cmdidEditAttributes = 0x2144;
		public const int cmdidAddOnDiagram = 0x2145;
		public const int cmdidFindOnDiagrams = 0x2146;
		public const int cmdidMappingDetails = 0x2147;
		public const int cmdidConfigureBehaviour = 0x2148;
		public const int cmdidMigrateProperties = 0x2149;
		public const int cmdidSelectAssociation = 0x214a;
		public const int cmdidSelectRelationClass = 0x214b;
		public const int cmdidOpenDiagram = 0x214c;
		public const int cmdidSetAsDefaultDiagram = 0x214d;
		public const int cmdidOpenTemplate = 0x214e;
		public const int cmdidDisableTemplate = 0x214f;
		public const int cmdidEnableTemplate = 0x2150;
		public const int cmdidCopyTemplateToModelFolder = 0x2151;
		public const int cmdidMakeTemplateShared = 0x2152;
		public const int cmdidStoreAddTable = 0x2153;
		public const int cmdidStoreAddProcedure = 0x2154;
		public const int cmdidStoreAddConstraint = 0x2155;
		public const int cmdidStoreAddDefiningQuery = 0x2156;
		public const int cmdidStoreAddCommandText = 0x2157;
		public const int cmdidStoreAddColumn = 0x2158;
		public const int cmdidStoreAddParameter = 0x2159;
		public const int cmdidStoreCreateClass = 0x215a;
		public const int cmdidStoreCreateMethod = 0x215b;
		public const int cmdidShowEditor = 0x215c;
		public const int cmdidResultMappingDetails = 0x215d;
		public const int cmdidAddComplexTypeAssociation = 0x215e;
		/// <summary>
		/// This has its own ID, 0x215f, distinct from cmdidAddDiagram at 0x210b.
		/// </summary>
		public const int cmdidAddDiagram2 = 0x215f;
		public const int cmdidSelectStorage = 0x2160;
		public const int cmdidCreateStorage = 0x2161;
		public const int cmdidTransformClasses = 0x2162;
		public const int cmdidAddOnDiagramWithRelated = 0x2163;
		public const int cmdidAddBlankTemplate = 0x2164;
		public const int cmdidAddTemplateFromFile = 0x2165;

		#endregion

		#region Diagram

		/// <summary>
		/// Diagram commands fill 0x2200 to 0x2221 without gaps.
		/// </summary>
		public const int cmdidZoomToFitCmd = 0x2200;

		public const int cmdidActualZoomCmd = 0x2201;

		public const int cmdidZoomInCmd = 0x2202;

		public const int cmdidZoomOutCmd = 0x2203;

		public const int cmdidLayoutCmd = 0x2204;

		public const int cmdidShowPrintMarkupCmd = 0x2205;

		public const int cmdidZoomCmd = 0x2206;

		public const int cmdidExportAsImage = 0x2207;

		public const int cmdidCollapseAll = 0x2208;

		public const int cmdidExpandAll = 0x2209;

		public const int cmdidDiagramOptions = 0x220a;

		public const int cmdidCollapse = 0x220b;

		public const int cmdidExpand = 0x220c;

		public const int cmdidBringToFront = 0x220d;

		public const int cmdidSendToBack = 0x220e;

		public const int cmdidAlignToGrid = 0x220f;

		public const int cmdidChooseColor = 0x2210;

		public const int cmdidBestFit = 0x2211;

		public const int cmdidSetHyperlink = 0x2212;

		public const int cmdidAutoRoute = 0x2213;

		/// <summary>
		/// Fixed zoom levels take consecutive IDs from 0x2214 for 400 percent down to 0x221f for 10
		/// percent, so the ID rises as the zoom falls; a level inserted between them would have to
		/// shift later IDs or take a value outside the run.
		/// </summary>
		public const int cmdidZoom400 = 0x2214;

		public const int cmdidZoom300 = 0x2215;

		public const int cmdidZoom200 = 0x2216;

		public const int cmdidZoom150 = 0x2217;

		public const int cmdidZoom125 = 0x2218;

		public const int cmdidZoom100 = 0x2219;

		public const int cmdidZoom75 = 0x221a;

		public const int cmdidZoom66 = 0x221b;

		public const int cmdidZoom50 = 0x221c;

		public const int cmdidZoom33 = 0x221d;

		public const int cmdidZoom25 = 0x221e;

		public const int cmdidZoom10 = 0x221f;

		public const int cmdidDeleteFromDiagram = 0x2220;

		public const int cmdidIncludeRelatedToDiagram = 0x2221;

		#endregion

		#region Query editor

		public const int cmdidRunQuery = 0x2300;

		public const int cmdidNewQuery = 0x2301;

		public const int cmdidOpenQuery = 0x2302;

		public const int cmdidChangeQuerySource = 0x2303;

		public const int cmdidChangeQueryType = 0x2304;

		#endregion

		#region Connection explorer

		/// <summary>
		/// Connection explorer IDs start at 0x2401, not 0x2400, and run to 0x2408.
		/// </summary>
		public const int cmdidOpenConnection = 0x2401;

		public const int cmdidShowAllObjects = 0x2402;

		public const int cmdidRefreshObjects = 0x2403;

		public const int cmdidGroupByObjects = 0x2404;

		public const int cmdidGroupByShemas = 0x2405;

		public const int cmdidAddToModel = 0x2406;

		public const int cmdidAddToStorageModel = 0x2407;

		public const int cmdidAddToModelWithRelatedTables = 0x2408;

		#endregion

		#region Scintilla editor

		/// <summary>
		/// Result navigation IDs likewise start at 0x2501 and run to 0x2504.
		/// </summary>
		public const int cmdidGotoResult = 0x2501;

		public const int cmdidGotoPrevResult = 0x2502;

		public const int cmdidGotoNextResult = 0x2503;

		public const int cmdidClearResults = 0x2504;

		#endregion

        #region ASP.NET MVC Scaffolding
        /// <summary>
        /// 0x3000 stands alone, well above the 0x2xxx blocks.
        /// </summary>
        public const int cmdidScaffoldStart = 0x3000;
        #endregion
	}
}
