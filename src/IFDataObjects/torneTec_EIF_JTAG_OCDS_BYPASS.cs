/*
 * Holds the settings of one JTAG_OCDS_BYPASS IF_DATA block on a data object and renders that block
 * as A2L text. The fuller constructor follows relations from the IF_DATA object to its software
 * module. It fills the shared processor and JTAG clock lists from the module's interface tags,
 * reads service memory values from the module's symbols, and assigns each result through a
 * property setter. Every setter writes its value to the data object through SetValue, and several
 * getters quietly pick and write a default from the shared lists. GetA2LModule later reads those
 * stored values back by name, substitutes them into a blueprint file's placeholders, and adds one
 * event per service function call. Static warning flags are shared by all instances, so each
 * missing symbol is reported once until a later construction finds it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using System.Windows.Forms;

using torneTec.EIF;
using torneTec.EIF.GUI.Exporter.A2L;
using torneTec.EIF.GUI.Definitions.Interfaces;
using TorneTec.Hbc.Data;
using torneTec.EIF.Messages.Definitions.Interfaces;
using torneTec.EIF.Messages.Definitions;
using System.Text.RegularExpressions;
using System.ComponentModel;

/**
 * Provides access to properties of a "JTAG_OCDS_BYPASS" IF_DATA block.
 * Every property in this class is translated to another IF_DATA block configuration option and is prefilled with data from the (default) blueprint file 'ExporterA2L_JTAG_OCDS_BYPASS_0_1_1_0.a2t'.
 */
namespace IFDataObjects
{
	// Use this class to manage (export) the interface IF_DATA block into the generated A2L file
	public class torneTec_EIF_JTAG_OCDS_BYPASS : IFExportA2L_IFDATA
	{
		/// <summary>
		/// Set once in InitBase and used for every accessor lookup and every read or write
		/// transaction in this class.
		/// </summary>
		private Access access;

        /// <summary>
        /// Receives the errors and warnings raised by the constructor and by GetA2LModule.
        /// </summary>
        private IFMessages IFMsg;

		/// <summary>
		/// Holds the Access instance and is passed to every relation accessor created in InitBase.
		/// </summary>
		private torneTec.EIF.Container Handle;

		/// <summary>
		/// Attribute accessors created once in InitBase; datName is how modules, tags and symbols
		/// are matched throughout.
		/// </summary>
		private IDataAccessor<string> datName;
		private IDataAccessor<ulong> datMemoryValue;
		private IDataAccessor<ulong> datAddress;
		private IDataAccessor<uint> datFlags;
		private IDataAccessor<string> datValue;
		private IDataAccessor<string> datServiceInstance;
		private IDataAccessor<uint> datServiceID;

		/// <summary>
		/// Relations used to walk from the IF_DATA object to its exporter, application, target
		/// system, software modules, tags, symbols and service function calls.
		/// </summary>
		private IRelationAccessor relA2L_IF_DATAsInverse;
		private IRelationAccessor relExporterApplication;
		private IRelationAccessor relApplication2TSystem;
		private IRelationAccessor relApplication2SWModuleOrig;
		private IRelationAccessor relSWModules;
		private IRelationAccessor relTags;
		private IRelationAccessor relSymbols;
		private IRelationAccessor relApplSvcFcnCalls;
        
        /// <summary>
        /// The IF_DATA object that every SetValue writes to and that GetA2LModule reads its values
        /// from.
        /// </summary>
        IObjectBase obj;

        private readonly string moduleStr = "Exporter.A2L";
		private readonly string ifDataType = "JTAG_OCDS_BYPASS";

        /// <summary>
        /// One flag per required symbol, shared by all instances. A flag is cleared after its
        /// warning is shown and set again when a construction finds the symbol, so several modules
        /// missing the same symbol in a row produce a single warning.
        /// </summary>
        private static bool showWarning_1 = true;
        private static bool showWarning_2 = true;
        private static bool showWarning_3 = true;
        private static bool showWarning_4 = true;

		//
		// Constructors
		//
		public torneTec_EIF_JTAG_OCDS_BYPASS(Access access, IFMessages IFMsg, IObjectBase obj)
		{
			// Only stores the message sink and wires up the accessors; no property is assigned, so
			// getters return unset fields or fall back to the shared lists.
			this.IFMsg = IFMsg;
			InitBase(access, obj);
		}
		public torneTec_EIF_JTAG_OCDS_BYPASS(Access access, Dictionary<string, object> values, IObjectBase obj, String swModule, IFMessages IFMsg)
		{
			// Every key in values that the switch below does not name is ignored, and properties
			// whose key is absent keep their unset fields.
			this.IFMsg = IFMsg;
			InitBase(access, obj);

            // The shared processor list is emptied first, so a missing PROCESSORTYPES tag leaves
            // it empty rather than holding another module's processors.
            ProcessorsList.ListofProcessors = new Dictionary<string, string>();

            // Get all available processors
            IAccessTransaction trans = access.TransactionAspect.StartReadTransaction();
            // First throws when obj has no exporter parent, while the following lookups yield null
            // instead.
            IObjectBase A2LExporterObjBase = relA2L_IF_DATAsInverse.Children(obj).First();
            IObjectBase ApplicationObjBase = relExporterApplication.Children(A2LExporterObjBase).FirstOrDefault();
            IEnumerable<IObjectBase> SWModuleOrigs = relApplication2SWModuleOrig.Children(ApplicationObjBase);
            // The original software module is matched by Name against swModule; its interface tags
            // supply both shared lists.
            IObjectBase SWModuleOrig = SWModuleOrigs.Where(o => (datName.GetValue(o) == swModule)).FirstOrDefault();
            IEnumerable<IObjectBase> tags = GetInterfaceTags(SWModuleOrig);
            IObjectBase tagProcessorTypes = tags.Where(o => (datName.GetValue(o) == "PROCESSORTYPES")).FirstOrDefault();
            if (null == tagProcessorTypes)
            {
                IFMsg.AddMessage(MessageType.ERROR, moduleStr, null, "The required tag: 'PROCESSORTYPES' was not found in the Software Module '{0}'. The interface description will not be created. Please fix this in the Software Module description file.", swModule);
                // Returning here ends the read transaction and leaves every property unset.
                access.TransactionAspect.EndReadTransaction(trans);
                return; 
            }
            // Each child tag's Name becomes a processor name and its Value that processor's ID;
            // Dictionary.Add throws on a duplicate name.
            List<IObjectBase> LoP = relTags.Children(tagProcessorTypes).ToList();
            ProcessorsList.ListofProcessors = new Dictionary<string, string>(LoP.Count);
            for (int i = 0; i < LoP.Count; i++)
            {
                ProcessorsList.ListofProcessors.Add(datName.GetValue(LoP[i]), datValue.GetValue(LoP[i]));
            }

            IObjectBase tagJTAGFreq = tags.Where(o => (datName.GetValue(o) == "JTAGFrequencies")).FirstOrDefault();
            if (null == tagJTAGFreq)
            {
                IFMsg.AddMessage(MessageType.ERROR, moduleStr, null, "The required tag: 'JTAGFrequencies' was not found in the Software Module '{0}'. The interface description will not be created. Please fix this in the Software Module description file.", swModule);
                access.TransactionAspect.EndReadTransaction(trans);
                return;
            }
            // Each child's Value is parsed as an unsigned decimal divider, so a child with Value
            // "4" maps its frequency name to 4; a non-numeric Value makes uint.Parse throw.
            List<IObjectBase> JCFrequs = relTags.Children(tagJTAGFreq).ToList();
            JTAGClockList.ListofClocks = new Dictionary<string, uint>(JCFrequs.Count);
            for (int i = 0; i < JCFrequs.Count; i++)
            {
                JTAGClockList.ListofClocks.Add(datName.GetValue(JCFrequs[i]), uint.Parse(datValue.GetValue(JCFrequs[i]), System.Globalization.NumberStyles.Integer));
            }

            // Symbols come from the module reached through the SWModule relation, which is a
            // different relation from the original module used for the tags.
            IEnumerable<IObjectBase> SWModules = relSWModules.Children(ApplicationObjBase);
            IObjectBase SWModule = SWModules.Where(o => (datName.GetValue(o) == swModule)).FirstOrDefault();
            IEnumerable<IObjectBase> symbols = relSymbols.Children(SWModule);
            access.TransactionAspect.EndReadTransaction(trans);

			// Records which of the four symbols were found; the warnings after the loop depend on
			// these.
			bool symbolFound_1 = false, symbolFound_2 = false, symbolFound_3 = false, symbolFound_4 = false;

			// The order of the keys decides the order of the setter calls. This matters for the
			// start address, whose setter computes the trigger address only when the size is
			// already set.
			foreach (string key in values.Keys)
			{
				switch (key)
				{
					case "dsswm_toolram_0_start":
						{
                            IObjectBase symbol;
                            // Each symbol lookup opens its own read transaction because the one
                            // above has already ended.
                            trans = access.TransactionAspect.StartReadTransaction();
                            symbol = symbols.Where(o => (datName.GetValue(o) == "dsswm_toolram_0_start")).FirstOrDefault();
                            ulong valULong = 0;
                            if (symbol != null)
                            {
                                // The Address attribute is written as eight hex digits without a
                                // prefix, because the setter adds "0x" and parses hex. For
                                // example, 0x80001000 becomes "80001000"; a missing symbol gives
                                // "00000000".
                                valULong = datAddress.GetValue(symbol);
                                symbolFound_1 = true;
                            }
                            access.TransactionAspect.EndReadTransaction(trans);
                            this.dsswm_toolram_0_start = valULong.ToString("X8");
						}
						break;
					case "dsswm_toolram_0_size":
						{
                            IObjectBase symbol;
                            trans = access.TransactionAspect.StartReadTransaction();
                            symbol = symbols.Where(o => (datName.GetValue(o) == "dsswm_toolram_0_size")).FirstOrDefault();
                            // The size comes from MemoryValue; when the symbol is missing it falls
                            // back to 0x4000, which is passed to the setter as "00004000".
                            ulong valULong = 0x4000;
                            if (symbol != null)
                            {
                                valULong = datMemoryValue.GetValue(symbol);
                                symbolFound_2 = true;
                            }
                            access.TransactionAspect.EndReadTransaction(trans);
                            this.dsswm_toolram_0_size = valULong.ToString("X8");
                        }
						break;
					case "dsswm_subinterrupt_number":
						{
                            IObjectBase symbol;
                            trans = access.TransactionAspect.StartReadTransaction();
                            symbol = symbols.Where(o => (datName.GetValue(o) == "dsswm_subinterrupt_number")).FirstOrDefault();
                            // This value is passed as a decimal string. The setter parses it as
                            // ushort, so a MemoryValue above 65535 makes it throw.
                            ulong valULong = 31;
                            if (symbol != null)
                            {
                                valULong = datMemoryValue.GetValue(symbol);
                                symbolFound_3 = true;
                            }
                            access.TransactionAspect.EndReadTransaction(trans);
                            this.dsswm_subinterrupt_number = valULong.ToString();
						}
						break;
					case "dsswm_subinterrupt_bits":
						{
                            IObjectBase symbol;
                            trans = access.TransactionAspect.StartReadTransaction();
                            symbol = symbols.Where(o => (datName.GetValue(o) == "dsswm_subinterrupt_bits")).FirstOrDefault();
                            ulong valULong = 0;
                            string valStr = "1";
                            if (symbol != null)
                            {
                                valULong = datMemoryValue.GetValue(symbol);
                                symbolFound_4 = true;
                            }
                            access.TransactionAspect.EndReadTransaction(trans);

                            // MemoryValue is a code rather than a bit count: 0 gives 1, 1 gives 8
                            // and 2 gives 16 bits. Any other code, and a missing symbol (whose
                            // value stays 0), results in "1".
                            switch (valULong)
                            {
                                case 0: valStr = "1"; break;
                                case 1: valStr = "8"; break;
                                case 2: valStr = "16"; break;
                                default: break;
                            }

                            this.dsswm_subinterrupt_bits = valStr;
						}
						break;
					case "TargetProcessorName":
						// The value must be a string; an empty one makes the setter choose the
						// first processor in the list.
						this.TargetProcessorName = (String)values[key];
						break;
					case "JTAGClockDivider":
						{
                            string freqName = "";
                            uint val = 0;
                            // values[key] must be a boxed uint, because unboxing any other type
                            // throws. For example, with clocks {"10 MHz": 2, "5 MHz": 4} and a
                            // divider of 4, the result is "5 MHz".
                            foreach (string clock in JTAGClockList.ListofClocks.Keys)
                            {
                                val = 0;
                                JTAGClockList.ListofClocks.TryGetValue(clock, out val);
                                // This is a reverse lookup from the divider value to its frequency
                                // name. The first name with a matching divider wins. If nothing
                                // matches, the empty string makes the JTAGClock setter fall back
                                // to the second entry, or to the only one.
                                if (val == (uint)values[key])
                                {
                                    freqName = clock;
                                    break;
                                }
                            }
                            this.JTAGClock = freqName;
						}
						break;
					case "EnabledGatedClock":
						// Both booleans must be boxed bool and are stored unchanged by their
						// setters.
						this.EnabledGatedClock = (bool)values[key];
						break;
					case "EnabledMaxBusPriority":
						this.EnabledMaxBusPriority = (bool)values[key];
						break;
					case "InitDelay":
						// These values must be boxed uint; they are turned into decimal strings so
						// that they pass through the validating setters.
						this.InitDelay = ((uint)values[key]).ToString();
						break;
					case "InterruptPin":
						this.InterruptPin = ((uint)values[key]).ToString();
						break;
				}
			}

            // The getter returns a value with a "0x" prefix. Stripping it and assigning the result
            // back runs the setter a second time, after the size has been set whatever the key
            // order was, so the trigger address gets computed. For example, "0x70000000" with size
            // 0x4000 gives a trigger address of 0x70003FFC.
            dsswm_toolram_0_start = dsswm_toolram_0_start.Replace("0x", "");
            // A missing symbol is warned about only while its flag is set; finding the symbol
            // re-arms the flag for a later construction.
            if (!symbolFound_1)
            {
                if (showWarning_1)
                {
                    IFMsg.AddMessage(MessageType.WARNING, moduleStr, null, "The required symbol: 'dsswm_toolram_0_start' was not found in the Software Module '{0}'. The corresponding parameter will be set to a default value (0x00000000) in the exported A2L file.", swModule);
                    showWarning_1 = false;
                }
            }
            else {
                showWarning_1 = true;
            }

            if (!symbolFound_2)
            {
                if (showWarning_2)
                {
                    IFMsg.AddMessage(MessageType.WARNING, moduleStr, null, "The required symbol: 'dsswm_toolram_0_size' was not found in the Software Module '{0}'. The corresponding parameter will be set to a default value (0x4000) in the exported A2L file.", swModule);
                    showWarning_2 = false;
                }
            }
            else {
                showWarning_2 = true;
            }

            if (!symbolFound_3)
            {
                if (showWarning_3)
                {
                    IFMsg.AddMessage(MessageType.WARNING, moduleStr, null, "The required symbol: 'dsswm_subinterrupt_number' was not found in the Software Module '{0}'. The corresponding parameter will be set to a default value (31) in the exported A2L file.", swModule);
                    showWarning_3 = false;
                }
            }
            else {
                showWarning_3 = true;
            }

            if (!symbolFound_4)
            {
                if (showWarning_4)
                {
                    IFMsg.AddMessage(MessageType.WARNING, moduleStr, null, "The required symbol: 'dsswm_subinterrupt_bits' was not found in the Software Module '{0}'. The corresponding parameter will be set to a default value (1) in the exported A2L file.", swModule);
                    showWarning_4 = false;
                }
            }
            else {
                showWarning_4 = true;
            }
        }

		private void InitBase(Access access, IObjectBase obj)
		{
			// This must run before any setter or lookup, since all of them use access, the
			// accessors and obj.
			this.access = access;

			// initialize the EIFContainer needed for mapper (relation) creation
			Handle = new torneTec.EIF.Container("torneTec_EIF_GUI_Exporter_A2L", "");
			// The container carries Access so that the relation accessors created below can
			// resolve their mappers.
			Handle.Add(typeof(Access), this.access);

			// create data accessors
			datName = this.access.DataAspect.GetDataAccessor<string>("Name");
			datFlags = this.access.DataAspect.GetDataAccessor<uint>("Flags");
			datAddress = this.access.DataAspect.GetDataAccessor<ulong>("Address");
			datMemoryValue = this.access.DataAspect.GetDataAccessor<ulong>("MemoryValue");
			datServiceInstance = this.access.DataAspect.GetDataAccessor<string>("ServiceInstance");
			datServiceID = this.access.DataAspect.GetDataAccessor<uint>("ServiceID");
			datValue = this.access.DataAspect.GetDataAccessor<string>("Value");

			// create relation accessor with our EIFContainer
			relExporterApplication = this.access.DataAspect.GetRelationAccessor("torneTec_EIF_Datahandler_Exporter_Application", Handle);
			relA2L_IF_DATAsInverse = this.access.DataAspect.GetRelationAccessor("torneTec_EIF_Exporter_File_A2L_IF_DATAInverse", Handle);
			relApplication2TSystem = this.access.DataAspect.GetRelationAccessor("torneTec_EIF_ApplicationInverse", Handle);
			relApplication2SWModuleOrig = this.access.DataAspect.GetRelationAccessor("torneTec_EIF_Datahandler_ACM_SWModule", Handle);
			relSWModules = this.access.DataAspect.GetRelationAccessor("torneTec_EIF_SWModule", Handle);
			relTags = this.access.DataAspect.GetRelationAccessor("torneTec_EIF_Tag", Handle);
			relSymbols = this.access.DataAspect.GetRelationAccessor("torneTec_EIF_Symbol", Handle);
			relApplSvcFcnCalls = this.access.DataAspect.GetRelationAccessor("torneTec_EIF_Datahandler_Exporter_ApplicationSvcFcnCalls", Handle);

            // This is the object that SetValue writes to and that GetA2LModule reads from.
            this.obj = obj;
		}

		[ReadOnly(true),
		 DisplayName("\t\t\t\t\t\t\t\t\t\t\t\tService Memory Block Start"),
		 Description("Service memory block start address."),
		 Category("\t\tService Settings")]
		public string dsswm_toolram_0_start
		{
			get
			{
				// Returned with the "0x" prefix that the setter adds.
				return this._dsswm_toolram_0_start;
			}
			set
			{
				// The value must be bare hex digits, because NumberStyles.HexNumber rejects a "0x"
				// prefix; the stored attribute is the parsed ulong.
				this._dsswm_toolram_0_start = "0x" + value;
				this.SetValue("dsswm_toolram_0_start", ulong.Parse(value, System.Globalization.NumberStyles.HexNumber));

                // The trigger address is the last four bytes of the service block: start + size −
                // 4. Start 0x70000000 and size 0x4000 give 0x70003FFC. It is computed here only,
                // and only when the size is already set.
                if (!string.IsNullOrEmpty(_dsswm_toolram_0_size))
                {
                    ulong addr = ulong.Parse(value, System.Globalization.NumberStyles.HexNumber);
                    // The size field carries its own "0x" prefix, which has to be removed before
                    // it is parsed as hex.
                    string sizeStr = _dsswm_toolram_0_size.Replace("0x", "");
                    ulong size = ulong.Parse(sizeStr, System.Globalization.NumberStyles.HexNumber);
                    ulong watchpointTriggerAddr = addr + size - 4;

                    _WatchpointTriggerAddr = "0x" + watchpointTriggerAddr.ToString("X8");
                    SetValue("WatchpointTriggerAddr", watchpointTriggerAddr);
                }
			}
		}

		[ReadOnly(true),
		 DisplayName("\t\t\t\t\t\t\t\t\t\t\tService Memory Block Length"),
		 Description("Length of the service memory block."),
		 Category("\t\tService Settings")]
		public string dsswm_toolram_0_size
		{
			get
			{
				return this._dsswm_toolram_0_size;
			}
			set
			{
				// Like the start address, the value must be bare hex. Setting the size does not
				// recompute the trigger address; only the start setter does that.
				this._dsswm_toolram_0_size = "0x" + value;
				this.SetValue("dsswm_toolram_0_size", ulong.Parse(value, System.Globalization.NumberStyles.HexNumber));
			}
		}

		[ReadOnly(true),
		 DisplayName("\t\t\t\t\t\t\t\t\t\tNumber of Subinterrupts"),
		 Description("Maximum Number of Subinterrupts."),
		 Category("\t\tService Settings")]
		public string dsswm_subinterrupt_number
		{
			get
			{
				return this._dsswm_subinterrupt_number;
			}
			set
			{
				this._dsswm_subinterrupt_number = value;
				// Parsed as a decimal ushort and stored under the same attribute name;
				// GetA2LModule reads it back as ushort.
				this.SetValue("dsswm_subinterrupt_number", ushort.Parse(value, System.Globalization.NumberStyles.Integer));
			}
		}

		[ReadOnly(true),
		 DisplayName("\t\t\t\t\t\t\t\t\tBits per Subinterrupt"),
		 Description("Number of Bits per Subinterrupt."),
		 Category("\t\tService Settings")]
		public string dsswm_subinterrupt_bits
		{
			get
			{
				return this._dsswm_subinterrupt_bits;
			}
			set
			{
				this._dsswm_subinterrupt_bits = value;
				// The constructor passes only "1", "8" or "16" here; the value is stored as a
				// decimal ushort.
				this.SetValue("dsswm_subinterrupt_bits", ushort.Parse(value, System.Globalization.NumberStyles.Integer));
			}
		}


		[Browsable(true),
		 DisplayName("\t\t\t\t\t\t\t\tProcessor Type"),
		 Description("Target processor type."),
		 Category("\tInterface Settings"),
		 TypeConverterAttribute(typeof(ProcessorNameConverter))]
		public string TargetProcessorName
		{
			get
			{
				// A name that was never set is empty, and so falls back like an unknown one.
				if (ProcessorsList.ListofProcessors.ContainsKey(this._TargetProcessorName))
				{
					return this._TargetProcessorName;
				}
				else
				{
					if (ProcessorsList.ListofProcessors.Any())
					{
						this.TargetProcessorName = ProcessorsList.ListofProcessors.Keys.ToList<string>()[0];
						// The TryGetValue call reads the property again, which now finds the name
						// it just set, and copies the matching ID into the field.
						ProcessorsList.ListofProcessors.TryGetValue(this.TargetProcessorName, out this._TargetProcessorID);
					}
					else
					{
						this.TargetProcessorName = "";
						this._TargetProcessorID = "";
					}

					return this._TargetProcessorName;
				}
			}
			set
			{
				string valueProcessorID = "";

                // An empty value selects the first processor in the list. With an empty list, name
                // and ID both become "".
                if (String.IsNullOrEmpty(value))
                {
                    if (ProcessorsList.ListofProcessors.Any())
                    {
                        this._TargetProcessorName = ProcessorsList.ListofProcessors.Keys.ToList<string>()[0];
                        ProcessorsList.ListofProcessors.TryGetValue(this._TargetProcessorName, out valueProcessorID);
                    }
                    else {
                        this._TargetProcessorName = "";
                        valueProcessorID = "";
                    }
                }
                else
                {
                    this._TargetProcessorName = value;
                    // A name that is not in the list is still kept, and TryGetValue leaves the ID
                    // null, which is what gets written. The next read of either property then
                    // replaces it with the first processor.
                    ProcessorsList.ListofProcessors.TryGetValue(this._TargetProcessorName, out valueProcessorID);
                }

                this.SetValue("TargetProcessorName", this._TargetProcessorName);
                this.SetValue("TargetProcessorID", valueProcessorID);

				// Keeps the ID field in step with the ID just written to the object.
				TargetProcessorID = valueProcessorID;
			}
		}

		[ReadOnly(true),
		 DisplayName("\t\t\t\t\t\t\tProcessor ID"),
		 Description("Target processor ID (Hex)."),
		 Category("\tInterface Settings")]
		public string TargetProcessorID
		{
			get
			{
				// Uses the same fallback as the name getter: an unknown name resets both name and
				// ID to the first processor, and those are written to the object.
				if (ProcessorsList.ListofProcessors.ContainsKey(this._TargetProcessorName))
				{
					return this._TargetProcessorID;
				}
				else
				{
					if (ProcessorsList.ListofProcessors.Any())
					{
						this.TargetProcessorName = ProcessorsList.ListofProcessors.Keys.ToList<string>()[0];
						ProcessorsList.ListofProcessors.TryGetValue(this.TargetProcessorName, out this._TargetProcessorID);
					}
					else
					{
						// With no processors at all, the name is left as it is and only the ID is
						// cleared.
						this._TargetProcessorID = "";
					}

					return this._TargetProcessorID;
				}
			}
			set
			{
                this._TargetProcessorID = value;
			}
		}

		[Browsable(true),
		 DisplayName("\t\t\t\t\t\tJTAG Clock Frequency"),
		 Description("Frequency of the JTAG interface."),
		 Category("\tInterface Settings"),
		 TypeConverter(typeof(JTAGClockConverter))]
		public string JTAGClock
		{
			get
			{
                // A clock that was never set is empty, and so falls back like an unknown one.
                if (JTAGClockList.ListofClocks.ContainsKey(this._JTAGClock))
				{
					return this._JTAGClock;
				}
				else
				{
                    if (JTAGClockList.ListofClocks.Any())
					{
                        // The default is the second clock entry, not the first, or the only
                        // entry where there is one.
                        this.JTAGClock = JTAGClockList.ListofClocks.Keys.ToList<string>()[Math.Min(1, JTAGClockList.ListofClocks.Count - 1)];
                        // This value is overwritten by TryGetValue, which finds the name that was
                        // just set; the divider for that entry is then written.
                        uint val = 2;
                        JTAGClockList.ListofClocks.TryGetValue(this.JTAGClock, out val);
                        this.SetValue("JTAGClockDivider", val);
					}
					else
					{
						this.JTAGClock = "";
                        // With no clocks listed, the divider written is 2.
                        this.SetValue("JTAGClockDivider", 2);
					}

					return this._JTAGClock;
				}
			}
			set
			{
                // Remains the written divider only when the list is empty and the value is empty.
                uint val = 2;

				if (String.IsNullOrEmpty(value))
                {
                    if (JTAGClockList.ListofClocks.Any())
                    {
                        // With clocks {"20 MHz": 1, "10 MHz": 2, "5 MHz": 4}, an empty value
                        // selects "10 MHz" with divider 2; with a single entry, Math.Min(1, 0)
                        // picks index 0.
                        this._JTAGClock = JTAGClockList.ListofClocks.Keys.ToList<string>()[Math.Min(1, JTAGClockList.ListofClocks.Count - 1)];
                        JTAGClockList.ListofClocks.TryGetValue(this._JTAGClock, out val);
                    }
                    else
                    {
                        this._JTAGClock = "";
                    }
				}
				else
				{
					this._JTAGClock = value;

                    if (!JTAGClockList.ListofClocks.TryGetValue(this._JTAGClock, out val))
                    {
                        // An unknown name also falls back to the second entry, or to the only
                        // one.
                        this._JTAGClock = JTAGClockList.ListofClocks.Keys.ToList<string>()[Math.Min(1, JTAGClockList.ListofClocks.Count - 1)];
                        JTAGClockList.ListofClocks.TryGetValue(this._JTAGClock, out val);
                    }
				}

                // Only the divider is stored on the object, never the clock name, and GetA2LModule
                // reads only the divider.
                this.SetValue("JTAGClockDivider", val);
			}
		}

		[Browsable(true),
		 DisplayName("\t\t\t\t\tUse Gated Clock"),
		 Description("Enable the usage of a gated clock."),
		 Category("\tInterface Settings")]
		public bool EnabledGatedClock
		{
			get
			{
				return this._EnabledGatedClock;
			}
			set
			{
				this._EnabledGatedClock = value;
				// GetA2LModule writes this as ENABLED or DISABLED.
				this.SetValue("EnabledGatedClock", this._EnabledGatedClock);
			}
		}

		[Browsable(true),
		 DisplayName("\t\t\t\tUse Maximum Bus Priority"),
		 Description("Enable the maximum priority on the interface bus."),
		 Category("\tInterface Settings")]
		public bool EnabledMaxBusPriority
		{
			get
			{
				return this._EnabledMaxBusPriority;
			}
			set
			{
				this._EnabledMaxBusPriority = value;
				// GetA2LModule writes this as MAXIMUM_BUS_PRIORITY or MINIMUM_BUS_PRIORITY.
				this.SetValue("EnabledMaxBusPriority", this._EnabledMaxBusPriority);
			}
		}

        [DisplayName("\t\t\tInterface Initialization Delay"),
         Description("Set the interface initialization delay [us]."),
         Category("\tInterface Settings")]
		public string InitDelay
		{
			get
			{
				return this._InitDelay;
			}
			set
			{
                uint val = 1000;
                try
                {
                    // Any text that parses as a decimal uint is accepted and stored. A
                    // non-numeric, negative or null value is caught, shows a dialog and returns,
                    // leaving both the field and the object unchanged.
                    val = uint.Parse(value, System.Globalization.NumberStyles.Integer);
                }
                catch (Exception)
                {
                    MessageBox.Show("Invalid value for the \"Interface Initialization Delay\" property.\nValid values are integers in the range [0..1 000 000].", "Invalid Property Value", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                this._InitDelay = value;
				this.SetValue("InitDelay", val);
			}
		}

        [DisplayName("\t\tInterrupt Pin"),
         Description("Set the interface interrupt pin [0-15]."),
         Category("\tInterface Settings")]
		public string InterruptPin
		{
			get
			{
				return this._InterruptPin;
			}
			set
			{
                uint val = 3;
                try
                {
                    // A value that does not parse is rejected with a dialog, and the previous
                    // value stays.
                    val = uint.Parse(value, System.Globalization.NumberStyles.Integer);
                }
                catch (Exception)
                {
                    MessageBox.Show("Invalid value for the \"Interrupt Pin\" property.\nValid values are integers in the range [0..15].", "Invalid Property Value", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                // A value that parses but is out of range is rejected too: "15" is stored, "16" is
                // not.
                if (val > 15)
                {
                    MessageBox.Show("Invalid value for the \"Interrupt Pin\" property.\nValid values are integers in the range [0..15].", "Invalid Property Value", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                this._InterruptPin = value;
				this.SetValue("InterruptPin", val);
			}
		}

        [DisplayName("\tWatchpoint Trigger Address"),
         Description("Address used for hardware interrrupt trigger."),
         Category("\tInterface Settings"),
         ReadOnly(true)]
        public string WatchpointTriggerAddr
        {
            get
            {
                // There is no setter; the value only changes when the start-address setter
                // recomputes it.
                return this._WatchpointTriggerAddr;
            }
        }

		private void SetValue(string param, object value)
		{
            // Every property write opens and commits its own write transaction, so each setter
            // call is stored on its own.
            IAccessTransaction trans = access.TransactionAspect.StartWriteTransaction(true);
            // The accessor is typed object, so the value keeps whatever boxed type the caller
            // passed.
            this.access.DataAspect.GetDataAccessor<object>(param).SetValue(obj, value);
            access.TransactionAspect.EndWriteTransaction(trans);
		}

        /// <summary>
        /// The start and size fields hold "0x"-prefixed hex strings; the other string fields hold
        /// the text exactly as it was set.
        /// </summary>
        private string _dsswm_toolram_0_start;

        private string _dsswm_toolram_0_size;

        private string _dsswm_subinterrupt_number;

        private string _dsswm_subinterrupt_bits;

        /// <summary>
        /// Initialized to "" because the getters pass it to Dictionary.ContainsKey, which throws on
        /// null.
        /// </summary>
        private string _TargetProcessorName = "";

        private string _TargetProcessorID;

        /// <summary>
        /// Also initialized to "" for the ContainsKey check in the JTAGClock getter.
        /// </summary>
        private string _JTAGClock = "";

        private bool _EnabledGatedClock;

        private bool _EnabledMaxBusPriority;

        private string _InitDelay;

        private string _InterruptPin;

        private string _WatchpointTriggerAddr;

        /// <summary>
        /// These are markers in the blueprint text; \s matches exactly one whitespace character
        /// between the words. They are static and shared by all instances.
        /// </summary>
        static Regex regexIF_DataStart = new Regex(@"@IF_DATA\sJTAG_OCDS_BYPASS@", RegexOptions.Compiled);
		static Regex regexEvent = new Regex(@"@EVENT@", RegexOptions.Compiled);
		static Regex regexIF_DataEnd = new Regex(@"@end\sIF_DATA@", RegexOptions.Compiled);

		//
		// IFExportA2L_IFDATA interface implementation
		//
		public string GetA2LModule(object a2lObj, object applObj, int moduleNo, string SWModuleName)
		{
			// Both objects must be IObjectBase. The result is the rendered text, or "" when the
			// configured software module is missing.
			IObjectBase A2LExporterObjBase = (IObjectBase)a2lObj;
			IObjectBase ApplicationObjBase = (IObjectBase)applObj;
            
            IEnumerable<IObjectBase> SWModules = relSWModules.Children(ApplicationObjBase);
            IObjectBase SWModule = SWModules.Where(o => (datName.GetValue(o) == SWModuleName)).FirstOrDefault();
            
            if (null == SWModule)
            {
                IFMsg.AddMessage(MessageType.WARNING, moduleStr, null, "The '{0}' exporter was not able to generate the interface '{1}' IF_DATA block. The configured Software Module '{2}' was not found. Please fix the exporter configuration.", datName.GetValue(A2LExporterObjBase), ifDataType, SWModuleName);
                return "";
            }

			// get the blueprint file
			Location blueprintLoc = new Location("file://.\\Config\\ExporterA2L_" + ifDataType + "_0_1_1_0.a2t");
			// The blueprint path is relative to the working directory. If the file is missing,
			// File.OpenRead throws.
			string filePath = blueprintLoc.GetFilePathAndName();

			// copies the content of blueprint file in a string
			string moduleString = "";
			string content = "";
			using (StreamReader reader = new StreamReader(System.IO.File.OpenRead(filePath)))
			{
				content = reader.ReadToEnd();
			}

            // Module numbers are replaced in the whole blueprint before it is split, so every
            // section sees them.
            content = content.Replace("<<ModuleNo>>", moduleNo.ToString());

			// a2t blueprint file structure (bpFile):
			// bpFile[0] --> A2T file header seperated by colon, optional
			// bpFile[1] --> interface module beginning up to event
			// bpFile[2] --> event string together with ending interface module

			// split the content where "@IF_DATA JTAG_OCDS_BYPASS@" is matched
		    string[] bpString = regexIF_DataStart.Split(content);

            // Text before the IF_DATA marker starts the output. The byte-order placeholder is
            // replaced only in this part, so it must sit before the marker.
            moduleString += bpString[0];

            // get the access to interface and application object
            IObjectBase targetSystemObjBase = relApplication2TSystem.Children(ApplicationObjBase).FirstOrDefault();

            // Evaluate flags of the application's target system
            uint flags = datFlags.GetValue(targetSystemObjBase);
            // Bit 0 is checked before bit 1, so flags 0x03 give MSB_LAST; flags of 0 also give
            // MSB_LAST.
            if (null != targetSystemObjBase && 0 != flags)
            {
                // Check for MSB_LAST
                if (0x01 == (flags & 0x01))
                {
                    moduleString = moduleString.Replace("<<BYTE_ORDER>>", "MSB_LAST");
                }
                // Check for MSB_FIRST
                else if (0x02 == (flags & 0x02))
                {
                    moduleString = moduleString.Replace("<<BYTE_ORDER>>", "MSB_FIRST");
                }
            }
            else
            {
                moduleString = moduleString.Replace("<<BYTE_ORDER>>", "MSB_LAST");
            }

			// split the content where "@EVENT@" is matched
			bpString = regexEvent.Split(bpString[1]);

			moduleString += bpString[0];

			// optional attributes
			moduleString = moduleString.Replace("<<SERVICESTARTADDRESS>>", "0x" + access.DataAspect.GetDataAccessor<ulong>("dsswm_toolram_0_start").GetValue(obj).ToString("X8"));
			moduleString = moduleString.Replace("<<SERVICELENGTH>>", "0x" + access.DataAspect.GetDataAccessor<ulong>("dsswm_toolram_0_size").GetValue(obj).ToString("X8"));
			moduleString = moduleString.Replace("<<MAXNOSUBINTERRUPTS>>", access.DataAspect.GetDataAccessor<ushort>("dsswm_subinterrupt_number").GetValue(obj).ToString());
			moduleString = moduleString.Replace("<<BITSPERSUBINTERRUPT>>", access.DataAspect.GetDataAccessor<ushort>("dsswm_subinterrupt_bits").GetValue(obj).ToString());
			moduleString = moduleString.Replace("<<PROCESSORID>>", access.DataAspect.GetDataAccessor<string>("TargetProcessorID").GetValue(obj));
			moduleString = moduleString.Replace("<<PROCESSORTYPE>>", access.DataAspect.GetDataAccessor<string>("TargetProcessorName").GetValue(obj));
			moduleString = moduleString.Replace("<<JTAGCLOCKDIVIDER>>", access.DataAspect.GetDataAccessor<uint>("JTAGClockDivider").GetValue(obj).ToString());
			bool gatedClock = access.DataAspect.GetDataAccessor<bool>("EnabledGatedClock").GetValue(obj);
			if (gatedClock)
				moduleString = moduleString.Replace("<<GATEDCLOCK>>", "ENABLED");
			else
				moduleString = moduleString.Replace("<<GATEDCLOCK>>", "DISABLED");
			bool busPriority = access.DataAspect.GetDataAccessor<bool>("EnabledMaxBusPriority").GetValue(obj);
			if (busPriority)
				moduleString = moduleString.Replace("<<BUSPRIORITY>>", "MAXIMUM_BUS_PRIORITY");
			else
				moduleString = moduleString.Replace("<<BUSPRIORITY>>", "MINIMUM_BUS_PRIORITY");
			moduleString = moduleString.Replace("<<INITDELAY>>", access.DataAspect.GetDataAccessor<uint>("InitDelay").GetValue(obj).ToString());
			moduleString = moduleString.Replace("<<INTERRUPTPIN>>", access.DataAspect.GetDataAccessor<uint>("InterruptPin").GetValue(obj).ToString());
            moduleString = moduleString.Replace("<<HWTRIGGERADDR>>", "0x" + access.DataAspect.GetDataAccessor<ulong>("WatchpointTriggerAddr").GetValue(obj).ToString("X8"));
			// split the content where "@end IF_DATA@" is matched
			bpString = regexIF_DataEnd.Split(bpString[1]);

			string tempString = bpString[0];

			// Export Service Function Calls
            IEnumerable<IObjectBase> svcFcnCalls = relApplSvcFcnCalls.Children(SWModule);
            // Each service function call of the module gets one copy of the template, built from
            // its ServiceInstance and ServiceID; with no calls, no events are added.
            foreach (IObjectBase svcInstance in svcFcnCalls)
            {
                EventAdder.AddEvent(tempString, ref moduleString, datServiceInstance.GetValue(svcInstance), datServiceID.GetValue(svcInstance));
            }

			// The trailer is appended last, and none of the placeholders in it are replaced.
			moduleString += bpString[1];

			return moduleString;
		}

		//
		// private functions
		//
		private List<IObjectBase> GetInterfaceTags(IObjectBase swModule)
		{
			List<IObjectBase> tags = new List<IObjectBase>();

			// Only the module's tag named IF_DATA whose Value equals this block type is used; its
			// children are the interface tags.
			IObjectBase SWModuleOrigTag = relTags.Children(swModule).Where<IObjectBase>(o => (datName.GetValue(o) == "IF_DATA") && (datValue.GetValue(o) == ifDataType)).FirstOrDefault<IObjectBase>();

			if (null != SWModuleOrigTag)
			{
				foreach (IObjectBase tag in relTags.Children(SWModuleOrigTag))
				{
					tags.Add(tag);
				}
			}

			// Returns an empty list when there is no such tag. The constructor then fails its
			// PROCESSORTYPES check, reports the error and returns.
			return tags;
		}
	}
}
