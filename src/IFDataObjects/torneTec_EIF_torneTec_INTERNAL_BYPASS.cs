/*
 * Builds and stores the settings of one "torneTec_INTERNAL_BYPASS" IF_DATA entry for the A2L
 * exporter and renders its A2L text. The load constructor resolves two symbol addresses from the
 * chosen software module and records the available SREC exporters. The property setters write
 * every value back to the data object through SetValue. GetA2LModule reads a template file, cuts
 * it at four markers and fills its placeholders. It fills them with the byte order, processor
 * type, stored addresses, the SREC file name, one block per free memory range and one event per
 * service function call.
 */
namespace IFDataObjects
{
	using TorneTec.Hbc.Data;
using System;
	using System.ComponentModel;
	using System.Linq;
	using System.Reflection;	
	using System.Collections.Generic;
	using System.Globalization;
	using System.Collections;
	using System.Text.RegularExpressions;
	using torneTec.EIF.GUI.Definitions.Interfaces;
	using System.IO;
	using torneTec.EIF.Tools.Application;
	using torneTec.EIF.GUI.Exporter.A2L;
	using torneTec.EIF.Messages.Definitions;
	using torneTec.EIF.Messages.Definitions.Interfaces;
	using torneTec.EIF;
    /// <summary>
    ///   Data declaration for: torneTec Internal Bypass
    /// </summary>
    public class torneTec_EIF_torneTec_INTERNAL_BYPASS : IFExportA2L_IFDATA
    {
        /// <summary>
        /// Data-store access handle; set by InitBase and used by every transaction and accessor in
        /// the class.
        /// </summary>
        private Access access;
        /// <summary>
        /// Container holding the Access instance; it is passed to every relation accessor lookup in
        /// InitBase.
        /// </summary>
        private torneTec.EIF.Container Handle;
        IFMessages IFMsg;
        private IDataAccessor<string> datName;
        private IDataAccessor<ulong> datAddress;
        private IDataAccessor<ulong> datLength;
        private IDataAccessor<uint> datFlags;
        private IDataAccessor<string> datExportFileName;
        private IDataAccessor<string> datValue;
        private IDataAccessor<string> datServiceInstance;
        private IDataAccessor<uint> datServiceID;
        private IRelationAccessor relExporterApplication;
        private IRelationAccessor relA2L_IF_DATAsInverse;
        private IRelationAccessor iRelCopyConfig;
        private IRelationAccessor relApplSegments;
        private IRelationAccessor relIFData2Srec;
        private IRelationAccessor relApplication2TSystem;
        private IRelationAccessor relApplicationExporters;
        private IRelationAccessor relApplication2SWModuleOrig;
        private IRelationAccessor relSWModules;
        private IRelationAccessor relTags;
        private IRelationAccessor relSymbols;
        private IRelationAccessor relApplSvcFcnCalls;
        /// <summary>
        /// The IF_DATA data object that SetValue writes to and GetA2LModule reads the stored
        /// addresses and exporter name from.
        /// </summary>
        private IObjectBase obj;
		/// <summary>
		/// SREC exporters linked to obj; their names fill ExportersList.ListofExporters.
		/// </summary>
		private List<IObjectBase> exportersSrec = new List<IObjectBase>();
		private string _DsEcuIntSvcExtToolCfg;
		/// <summary>
		/// The four marker regexes split the template in sequence: header, IF_DATA body, memory
		/// segment block, event block and trailer. Split drops each marker from the output.
		/// </summary>
		private static Regex regexIF_DataStart = new Regex(@"@IF_DATA\storneTec_INTERNAL_BYPASS@", RegexOptions.Compiled);
		private static Regex regexMem_Segment = new Regex(@"@FREE_MEMORY_SEGMENT@", RegexOptions.Compiled);
		private static Regex regexEvent = new Regex(@"@EVENT@", RegexOptions.Compiled);
		private static Regex regexIF_DataEnd = new Regex(@"@end\sIF_DATA@", RegexOptions.Compiled);
		private readonly string moduleStr = "Exporter.A2L";
		private readonly string ifDataType = "torneTec_INTERNAL_BYPASS";
		private string _DsEcuIntSvcIntModuleCfg;
		private string _ECUApplication;
		/// <summary>
		/// Static, so the flags are shared by all instances. A missing-symbol warning is reported
		/// once and stays silent on later loads until a load finds the symbol again.
		/// </summary>
		private static bool showWarning_1 = true, showWarning_2 = true;
		
		/// <summary>
		///   Constructor  
		/// </summary>
		public torneTec_EIF_torneTec_INTERNAL_BYPASS(Access access, IFMessages IFMsg, IObjectBase obj): base()
        {
			// Creates the object without loading values; InitBase must run before any property
			// setter, because SetValue needs access and obj.
			this.IFMsg = IFMsg;
			InitBase(access, obj);
		}

		/// <summary>
		///   OnLoad constructor  
		/// </summary>
		public torneTec_EIF_torneTec_INTERNAL_BYPASS(Access access,
											Dictionary<string, object> values,
											IObjectBase obj, string swModule, IFMessages IFMsg): base()
        {
			IAccessTransaction transaction;
			this.IFMsg = IFMsg;
			InitBase(access, obj);
			transaction = access.TransactionAspect.StartReadTransaction();
			// First throws if obj has no parent A2L exporter, so the load constructor requires
			// one.
			IObjectBase a2lExporter = relA2L_IF_DATAsInverse.Children(obj).First();
			IObjectBase application = relExporterApplication.Children(a2lExporter).FirstOrDefault();
			exportersSrec = relIFData2Srec.Children(obj).ToList();
			// Replaces the shared exporter list that the ECUApplication property checks against,
			// sized to the exporters linked to this entry.
			ExportersList.ListofExporters = new String[exportersSrec.Count];
			for(int i=0; i<exportersSrec.Count; i++)
			{
				ExportersList.ListofExporters[i] = datName.GetValue(exportersSrec[i]);
			}
			IEnumerable<IObjectBase> SWModules = relSWModules.Children(application);
			// Selects the software module whose Name equals swModule. If none matches,
			// selectedSWModule is null and is passed on to the symbol relation.
			IObjectBase selectedSWModule = SWModules.Where( o => datName.GetValue(o) == swModule).FirstOrDefault();
			IEnumerable<IObjectBase> symbols = relSymbols.Children(selectedSWModule);
			access.TransactionAspect.EndReadTransaction(transaction);
			bool symbolFound_1 = false, symbolFound_2 = false;
			// Only the keys present in values are handled. For the two address keys the stored
			// value is ignored, and the address is taken again from the module's symbols.
			foreach(string key in values.Keys)
			{
				switch (key)
				{
					case "DsEcuIntSvcExtToolCfg":
						// The symbol lookup runs in its own read transaction. That transaction is
						// closed before the property assignment, whose setter opens a write
						// transaction through SetValue.
						transaction = access.TransactionAspect.StartReadTransaction();
						IObjectBase dsEcuIntSvcExtToolCfgObj = symbols.Where(o => datName.GetValue(o) == "DsEcuIntSvcExtToolCfg").FirstOrDefault();
						ulong dsEcuIntSvcExtToolCfgAddress = 0;
						if(dsEcuIntSvcExtToolCfgObj != null)
						{
							dsEcuIntSvcExtToolCfgAddress = datAddress.GetValue(dsEcuIntSvcExtToolCfgObj);
                            symbolFound_1 = true;
						}
						access.TransactionAspect.EndReadTransaction(transaction);
						// A missing symbol leaves the address at 0, so "0x00000000" is stored. A
						// found address such as 0x7F00 becomes "0x00007F00".
						DsEcuIntSvcExtToolCfg = "0x" + dsEcuIntSvcExtToolCfgAddress.ToString("X8");
						break;
					case "DsEcuIntSvcIntModuleCfg":
						transaction = access.TransactionAspect.StartReadTransaction();
						IObjectBase dsEcuIntSvcIntModuleCfgObj = symbols.Where(o => datName.GetValue(o) == "DsEcuIntSvcIntModuleCfg").FirstOrDefault();
						ulong dsEcuIntSvcIntModuleCfgAddress = 0;
						if(dsEcuIntSvcIntModuleCfgObj != null)
						{
							dsEcuIntSvcIntModuleCfgAddress = datAddress.GetValue(dsEcuIntSvcIntModuleCfgObj);
                            symbolFound_2 = true;
						}
						access.TransactionAspect.EndReadTransaction(transaction);
						DsEcuIntSvcIntModuleCfg = "0x" + dsEcuIntSvcIntModuleCfgAddress.ToString("X8");
						break;
					case "ECUApplication":
						// Assigning through the property writes the value to the data object. An
						// empty or null string is replaced by the first exporter name.
						ECUApplication = (string)values[key];
						break;
				}
			}
			// The warning is issued only if the symbol was missing and the shared flag still
			// allows it. The flag is reset to true whenever the symbol is found.
			if (!symbolFound_1)
			{
				if(showWarning_1)
				{
					IFMsg.AddMessage(MessageType.Warning, moduleStr, null, "The required symbol: 'DsEcuIntSvcExtToolCfg' was not found in the Software Module '{0}'. The corresponding parameter will be set to a default value (0x00000000) in the exported A2L file.", swModule);
					showWarning_1 = false;
				}	
			}
			else
				showWarning_1 = true;

			if (!symbolFound_2)
			{
				if(showWarning_2)
				{
					IFMsg.AddMessage(MessageType.Warning, moduleStr, null, "The required symbol: 'DsEcuIntSvcIntModuleCfg' was not found in the Software Module '{0}'. The corresponding parameter will be set to a default value (0x00000000) in the exported A2L file.", swModule);
					showWarning_2 = false;
				}	
			}
			else
				showWarning_2 = true;
        }
		
		/// <summary>
		///   Initializes the encapsulated private variables. 
		/// </summary>
        private void InitBase(Access access, IObjectBase obj)
        {			
			this.access = access;
			// Creates the handle container before any relation accessor is fetched, because each
			// lookup below needs it.
			Handle = new torneTec.EIF.Container("torneTec_EIF_GUI_Exporter_A2L", "");
            Handle.Add(typeof(Access), this.access);
			// Accessors are looked up by attribute name and then reused against many objects; they
			// are not tied to obj.
			datName = this.access.DataAspect.GetDataAccessor<string>("Name");
			datFlags = this.access.DataAspect.GetDataAccessor<uint>("Flags");
			datAddress = this.access.DataAspect.GetDataAccessor<ulong>("Address");
			datLength = this.access.DataAspect.GetDataAccessor<ulong>("Length");
			datServiceInstance = this.access.DataAspect.GetDataAccessor<string>("ServiceInstance");
			datServiceID = this.access.DataAspect.GetDataAccessor<uint>("ServiceID");
            datExportFileName = this.access.DataAspect.GetDataAccessor<string>("ExportFileName");
			datValue = this.access.DataAspect.GetDataAccessor<string>("Value");
			relExporterApplication = this.access.DataAspect.GetRelationAccessor("torneTec_EIF_Datahandler_Exporter_Application", Handle);
			relIFData2Srec = this.access.DataAspect.GetRelationAccessor("torneTec_EIF_Datahandler_Exporter_IF_DATA2Srec", Handle);
			relA2L_IF_DATAsInverse = this.access.DataAspect.GetRelationAccessor("torneTec_EIF_Exporter_File_A2L_IF_DATAInverse", Handle);
			relApplicationExporters = this.access.DataAspect.GetRelationAccessor("torneTec_EIF_Exporter_Application", Handle);
			relApplSegments = this.access.DataAspect.GetRelationAccessor("torneTec_EIF_ApplicationSegments", Handle);
			iRelCopyConfig = this.access.DataAspect.GetRelationAccessor("torneTec_EIF_CopyConfig", Handle);
			relApplication2TSystem = this.access.DataAspect.GetRelationAccessor("torneTec_EIF_ApplicationInverse", Handle);
			relApplication2SWModuleOrig = this.access.DataAspect.GetRelationAccessor("torneTec_EIF_Datahandler_ACM_SWModule", Handle);
			relSWModules = this.access.DataAspect.GetRelationAccessor("torneTec_EIF_SWModule", Handle);
			relTags = this.access.DataAspect.GetRelationAccessor("torneTec_EIF_Tag", Handle);
			relSymbols = this.access.DataAspect.GetRelationAccessor("torneTec_EIF_Symbol", Handle);
			relApplSvcFcnCalls = this.access.DataAspect.GetRelationAccessor("torneTec_EIF_Datahandler_Exporter_ApplicationSvcFcnCalls", Handle);
			// Stores the target object last; SetValue and GetA2LModule depend on it.
			this.obj = obj;
        }
		
		#region property IFData
		[Category("\t\t\tExternal Tool Settings")]
		[DisplayName("\t\t\tAddress of External Tool Configuration")]
        [Description("Start address of the external tool configuration structure."), ReadOnly(true)]
		public string DsEcuIntSvcExtToolCfg
		{
			get {
				return _DsEcuIntSvcExtToolCfg;
			}
			// Stores the text and also writes the numeric address. "0x" is stripped and the rest
			// parsed as hex, so "0x00001A00" stores 6656. Text that is not hex makes ulong.Parse
			// throw.
			set {
				_DsEcuIntSvcExtToolCfg = value;
				SetValue("DsEcuIntSvcExtToolCfg", ulong.Parse(value.Replace("0x",""), NumberStyles.HexNumber));
			}
		}

		[Category("\t\ttorneTec Internal Bypass Service Settings")]
		[DisplayName("\t\tAddress of Internal Bypass Service Configuration")]
        [Description("Start address of the internal bypass service configuration structure."), ReadOnly(true)]
		public string DsEcuIntSvcIntModuleCfg
		{
			get {
				return _DsEcuIntSvcIntModuleCfg;
			}
			set {
				_DsEcuIntSvcIntModuleCfg = value;
				SetValue("DsEcuIntSvcIntModuleCfg", ulong.Parse(value.Replace("0x",""), NumberStyles.HexNumber));
			}
		}

		[Category("\tECU Application")]
		[DisplayName("\tApplication Exporter SREC")]
		[TypeConverter(typeof(ExporterConverter))]
        [Description("Select one of the SREC Exporters available in the Application, whose exported file is to be used.")]
		public string ECUApplication
		{
			// The getter can write. If the cached name is not in the exporter list, it assigns the
			// first name or "" through the setter, and that setter starts a write transaction.
			get {
				if(ExportersList.ListofExporters.Contains(_ECUApplication))
					return _ECUApplication;
				else if (ExportersList.ListofExporters.Any())
				{
					ECUApplication = ExportersList.ListofExporters[0];
					return _ECUApplication;
				}
				else
				{
					ECUApplication = "";
					return _ECUApplication;
				}
			}
			set {
				// A null or empty value falls back to the first exporter name, or to "" when the
				// list is empty. The result is always written to the data object.
				if(string.IsNullOrEmpty(value))
				{
					if (ExportersList.ListofExporters.Any())
						_ECUApplication = ExportersList.ListofExporters[0];
					else
						_ECUApplication = "";
				}
				else
					_ECUApplication = value;
				SetValue("ECUApplication", _ECUApplication);
			}		
		}
		#endregion

		/// <summary>
		///   SetValue 
		/// </summary>
		private void SetValue(string param, object value)
        {
            // Every property change is its own write transaction. The accessor is fetched as
            // object by the attribute name, so each caller must pass a value of the attribute's
            // stored type.
            IAccessTransaction transaction = access.TransactionAspect.StartWriteTransaction(true);
            IDataAccessor<object> data = access.DataAspect.GetDataAccessor<object>(param);
            data.SetValue(obj, value);
			access.TransactionAspect.EndWriteTransaction(transaction);
        }
		
		/// <summary>
		///   Hook to generate A2L module contents for the ExporterA2L_IF_DATA 
		/// </summary>
        public string GetA2LModule(object a2lObj, object applObj, int moduleNo, string SWModuleName)
        {
            IObjectBase a2l = (IObjectBase)a2lObj;
            IObjectBase appl = (IObjectBase)applObj;
            IObjectBase appSWModule = relSWModules.Children(appl).Where(o => datName.GetValue(o) == SWModuleName).FirstOrDefault();
			// Without the configured software module in the application, a warning is logged and
			// an empty string is returned instead of an IF_DATA block.
			if(appSWModule == null)
			{
				IFMsg.AddMessage(MessageType.Warning, moduleStr, null, "The '{0}' exporter was not able to generate the interface '{1}' IF_DATA block. The configured Software Module '{2}' was not found. Please fix the exporter configuration.", datName.GetValue(a2l), ifDataType, SWModuleName);
                return "";
			}

			// The template path is built from ifDataType, so each interface type reads its own
			// .a2t file.
			Location file = new Location("file://.\\Config\\ExporterA2L_" + ifDataType + "_0_1_0_0.a2t");
			string ifDataFile = file.GetFilePathAndName();
            string moduleResult = "";
			string moduleContentTempl = "";
			using (StreamReader reader = new StreamReader(File.OpenRead(ifDataFile)))
			{
				moduleContentTempl = reader.ReadToEnd();
			}
			
			IObjectBase swModuleOrig = relApplication2SWModuleOrig.Children(appl).Where(o => datName.GetValue(o) == SWModuleName).FirstOrDefault();
			IEnumerable<IObjectBase> tags = GetInterfaceTags(swModuleOrig);
			IObjectBase tagProcessor = tags.Where(o => datName.GetValue(o) == "PROCESSORTYPE").FirstOrDefault();
			if(tagProcessor == null)
			{
				// The PROCESSORTYPE tag is a child of this module's IF_DATA tag. If it is missing,
				// an error is logged and nothing is produced.
				IFMsg.AddMessage(MessageType.Error, moduleStr, null, "The required tag: 'PROCESSORTYPE' was not found in the Software Module '{0}'. The A2L file will not be created. Please fix this problem in the Software Module description file.", SWModuleName);
				return "";
			}
			string processorType = datValue.GetValue(tagProcessor);

            moduleContentTempl = moduleContentTempl.Replace("<<ModuleNo>>", moduleNo.ToString());
		
			// The template must contain each marker in order. Every later step indexes parts[1],
			// so a missing marker leaves no second element.
			string[] parts = regexIF_DataStart.Split(moduleContentTempl);		
			moduleResult += parts[0];
			
			IObjectBase ts = relApplication2TSystem.Children(appl).FirstOrDefault();
			uint flags = datFlags.GetValue(ts);
			// Byte order comes from the target system flags. Bit 0 gives MSB_LAST. Otherwise bit 1
			// gives MSB_FIRST. With no target system or zero flags the default is MSB_LAST. Flags
			// such as 0x4 set neither bit and leave the placeholder unchanged.
			if(ts != null && flags!=0)
			{
				if ((flags & 0x1) == 1)
				{
					moduleResult = moduleResult.Replace("<<BYTE_ORDER>>", "MSB_LAST");
				}
				else
				{
					if ((flags & 0x2) == 2)
						moduleResult = moduleResult.Replace("<<BYTE_ORDER>>", "MSB_FIRST");
				}
			}
			else
			{
				moduleResult = moduleResult.Replace("<<BYTE_ORDER>>", "MSB_LAST");
			}
			
			// The text up to the memory segment marker is added next. The placeholder replacements
			// below then act on everything built so far.
			parts = regexMem_Segment.Split(parts[1]);
			moduleResult += parts[0];
			moduleResult = moduleResult.Replace("<<PROCESSORTYPE>>", processorType);
			// The addresses are read back from the data object as numbers and formatted as eight
			// hex digits, not taken from the cached strings.
			moduleResult = moduleResult.Replace("<<DsEcuIntSvcExtToolCfg>>",  "0x" + access.DataAspect.GetDataAccessor<ulong>("DsEcuIntSvcExtToolCfg").GetValue(obj).ToString("X8"));
			moduleResult = moduleResult.Replace("<<DsEcuIntSvcIntModuleCfg>>",  "0x" + access.DataAspect.GetDataAccessor<ulong>("DsEcuIntSvcIntModuleCfg").GetValue(obj).ToString("X8"));
			string expFileName = access.DataAspect.GetDataAccessor<string>("ECUApplication").GetValue(obj);
			IEnumerable<IObjectBase> exporters = relApplicationExporters.Children(appl);
			string exportFileName = "";
			// The loop does not stop at a match, so the last exporter with the stored name wins.
			// Only the file name after the last backslash is kept: "D:\\out\\app.srec" becomes
			// ".\\app.srec".
			foreach(IObjectBase srecExp in exporters)
			{
				if(datName.GetValue(srecExp)==expFileName)
				{
					string filePath = datExportFileName.GetValue(srecExp);
					if(!string.IsNullOrEmpty(filePath))
					{
						var fileName = filePath.Substring(filePath.LastIndexOf("\\")+1);					
						exportFileName = ".\\" + fileName;
					}
				}
			}
			// An empty file name still replaces the placeholder, with "", after the warning.
			if(exportFileName == "")
			{
				IFMsg.AddMessage(MessageType.Warning, moduleStr, null, "No Exporter.Srec configured for export. The 'ECUApplication' parameter is not set in the exported A2L file: {0}.", datExportFileName.GetValue(a2l));
			}
			moduleResult = moduleResult.Replace("<<ECUApplication>>",  exportFileName);
			// parts[0] here is the memory segment template, which is repeated once per free range.
			parts = regexEvent.Split(parts[1]);			
			GenerateMemorySegments(parts[0], ref moduleResult, appl);		
			parts = regexIF_DataEnd.Split(parts[1]);
			// posEnd is the event template between the event marker and the end marker; each event
			// below is generated from it.
			string posEnd = parts[0];
			
			//Add INIT event
			EventAdder.AddEvent(posEnd, ref moduleResult, "init", 0);

			//Add a2l service functions on request
			IEnumerable<IObjectBase> svcFcnCallObjects = relApplSvcFcnCalls.Children(appSWModule);
            foreach(IObjectBase svcFcnCallObject in svcFcnCallObjects)
			    EventAdder.AddEvent(posEnd, ref moduleResult, datServiceInstance.GetValue(svcFcnCallObject), datServiceID.GetValue(svcFcnCallObject)); 

            // The trailer after the end marker is appended unchanged.
            moduleResult += parts[1];

            return moduleResult;
        }
		
		/// <summary>
		///   GenerateMemorySegments 
		/// </summary>
        private void GenerateMemorySegments(string memBlock, ref string a2lModuleContent, IObjectBase appl)
        {
            IEnumerable<IObjectBase> allfreeSegments;

			// Keys are free range start addresses and values are their sizes; allfreeSegments is
			// returned alongside so each range can be matched to its segment.
			Dictionary<ulong, ulong> spaces = GetFreeMemory(appl, out allfreeSegments);
			
            foreach (ulong freeFrom in spaces.Keys)
			{
                ulong freeSize = spaces[freeFrom];
                // Ranges of 4 bytes or fewer are skipped. This also keeps size minus the alignment
                // padding (at most 3) from going below zero in AddMemSegment.
                if (freeSize > 4)
				{
					string memType;
					string[] segmType;
					GetSegmentInformation(freeFrom, allfreeSegments, out memType, out segmType);										
					AddMemSegment(memBlock, memType, segmType, ref a2lModuleContent, freeFrom, freeSize);
				}
            }
        }
		
		/// <summary>
		///   GetSegmentInformation 
		/// </summary>
		private void GetSegmentInformation(ulong addr, IEnumerable<IObjectBase> allfreeSegments, out string memType, out string[] segmType)
		{
			// Finds the first free segment whose half-open range [Address, Address+Length)
			// contains addr.
			foreach (IObjectBase segment in allfreeSegments)
            {
                ulong segmentFrom = datAddress.GetValue(segment);
                ulong segmentTo = segmentFrom + datLength.GetValue(segment);
                if ((segmentFrom <= addr) && (addr < segmentTo))
                {
					uint flags = datFlags.GetValue(segment);
					
					// Bit 0x10 marks RAM and everything else is FLASH. The kind list adds CODE for
					// 0x1000, PARAMETER for 0x8000 and VARIABLE for 0x2000 in RAM only. Flags
					// 0x9010 give RAM with "CODE PARAMETER".
					if((flags&0x0010) == 0x0010)
						memType = "RAM";
					else
						memType = "FLASH";
					
					List<string> _segmType = new List<string>();
					
					if((flags&0x1000) == 0x1000)
						_segmType.Add("CODE");
					if((flags&0x8000) == 0x8000)
						_segmType.Add("PARAMETER");
					if((flags&0x2000) == 0x2000 && memType == "RAM")	//Flag for variable data will be applicable only for RAM memory
						_segmType.Add("VARIABLE");
					
					segmType=_segmType.ToArray();
					return;
                }
            }
						
			// With no containing segment, memType is empty and segmType is null.
			memType = "";
			segmType = null;
		}

		/// <summary>
		///   GetFreeMemory 
		/// </summary>
        private Dictionary<ulong, ulong> GetFreeMemory(IObjectBase appl, out IEnumerable<IObjectBase> allfreeSegments)
        {
            Func<IObjectBase, dynamic> SortFunc = (obj) => datAddress.GetValue(obj);
            IEnumerable<IObjectBase> allSegments = relApplSegments.Children(appl);
            uint flags = 1;
            // A segment counts as free when bit 0 of its flags is set; free segments are sorted by
            // address.
            allfreeSegments = allSegments.Where(o => (datFlags.GetValue(o) & flags) == flags).OrderBy(SortFunc);

            List<IObjectBase> memorySegments = new List<IObjectBase>();
            IEnumerable<IObjectBase> Segments = allSegments.Except(allfreeSegments);
            // Each occupied segment is replaced by its copy-configuration child when it has one,
            // and otherwise kept as is.
            foreach (IObjectBase obj in Segments)
            {
                IObjectBase copycfg = iRelCopyConfig.Children(obj).FirstOrDefault();
                if (copycfg == null)
                    copycfg = obj;
                memorySegments.Add(copycfg);
            }
            // The free segments and the sorted occupied segments are handed over as two lists, and
            // the resulting start-to-size map is returned.
            ToolApplication app = new ToolApplication(access, new List<dynamic>() { allfreeSegments, memorySegments.OrderBy(SortFunc) });
            return app.GetFreeSpaces();
        }
		
		/// <summary>
		///   AddMemSegment 
		/// </summary>
        private void AddMemSegment(string memBlock, string memType, string[] segmentType, ref string a2lFileContent, ulong addr, ulong size)
        {
            ulong end = addr + size;
            // The start is rounded up to a multiple of 4 and the size shrinks by the same padding.
            // For addr 0x1002 and size 0x10 the padding is 2, giving start 0x1004 and size 0x0E.
            ulong add = addr & 3;
            if (add != 0)
			{
                add = 4 - add;
			}
			ulong beginAddr = addr + add;
			ulong sizeAlign = (size - add);
            // Ranges left empty or under 4 bytes after alignment produce no block.
            if (beginAddr >= end || sizeAlign < 4)
            {
                return;
            }
            string segmentResult = memBlock.Replace("<<MEMORY_LOCATION>>", memType);
			// Segment kinds are joined with spaces, for example "CODE PARAMETER".
			segmentResult = segmentResult.Replace("<<FREE_MEMORY_SEGMENT_TYPE>>", string.Join(" ", segmentType));
			segmentResult = segmentResult.Replace("<<FREE_MEMORY_SEGMENT_START>>", "0x" + beginAddr.ToString("X8"));
			segmentResult = segmentResult.Replace("<<FREE_MEMORY_SEGMENT_SIZE>>", "0x" + sizeAlign.ToString("X8"));
			a2lFileContent += segmentResult;
        }
		
		/// <summary>
		///   GetInterfaceTags 
		/// </summary>
        private List<IObjectBase> GetInterfaceTags(IObjectBase swModule)
        {            
			List<IObjectBase> retVal = new List<IObjectBase>();
            // Only the IF_DATA tag whose Value equals this interface type is used, and its child
            // tags are returned. With no such tag the list is empty.
            IObjectBase tagRoot = relTags.Children(swModule).Where(o => datName.GetValue(o) == "IF_DATA" && datValue.GetValue(o) == ifDataType).FirstOrDefault();            
            if (tagRoot != null)
            {
                foreach (IObjectBase interfaceTag in relTags.Children(tagRoot))
                {
                    retVal.Add(interfaceTag);
                }
            }
            return retVal;
        }
	}
}
