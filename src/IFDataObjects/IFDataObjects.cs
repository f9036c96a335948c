/*
 * Supplies the fixed choice lists that property-grid dropdowns show through StringConverter
 * subclasses (processor names, JTAG clock labels mapped to frequencies in Hz, and exporter names).
 * Each converter marks its list as both supported and exclusive, so the grid offers a closed
 * dropdown. EventAdder fills the event name and ID placeholders of a template and appends the
 * result to module text. torneTec_EIF_Characteristics implements IFExportA2L_IFDATA by holding an
 * access object, a base object, a name and a description, and its GetA2LModule returns an empty
 * string.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using TorneTec.Hbc.Data;
using torneTec.EIF.GUI.Definitions.Interfaces;
using torneTec.Common.Foundation.BasicDataStructureInterfaces;
using torneTec.EIF.Messages.Definitions;
using torneTec.EIF.Messages.Definitions.Interfaces;

namespace IFDataObjects
{
    #region ControllerList
    /// <summary>
    /// Each key equals its value here; the converter below offers only the keys.
    /// </summary>
    class ProcessorsList
    {
        // Dictionary with Processor family name vs Processor short name.
        static internal Dictionary<string, string> ListofProcessors = new Dictionary<string, string>(){
                                                                        { "MPC57xx", "MPC57xx" },
                                                                        { "MPC55xx", "MPC55xx" },
                                                                        { "SPC5xx", "SPC5xx" },
                                                                        { "SPC56xAK/B/C", "SPC56xAK/B/C" },
                                                                        { "SPC56xD/L", "SPC56xD/L" },
                                                                        { "SPC56xS", "SPC56xS" },
                                                                        { "ST10", "ST10" },
                                                                        { "TMS570", "TMS570" },
                                                                        { "MIPS32", "MIPS32" },
                                                                        { "TriCore", "TriCore" },
                                                                        { "MCS2XA", "MCS2XA" },
                                    };
    }
    #endregion
    #region ControllerConverter
    /// <summary>
    /// Returning true from both overrides makes the property grid show a dropdown and accept only
    /// the listed processor names, not free text.
    /// </summary>
    public class ProcessorNameConverter : StringConverter
    {
        public override Boolean GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override Boolean GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            return true;
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            // Only the dictionary keys are offered, so the values never reach the grid.
            return new StandardValuesCollection(ProcessorsList.ListofProcessors.Keys);
        }
    }
    #endregion
    
    #region JTAGClockList
    /// <summary>
    /// Maps a display label to its frequency in Hz, for example "1.2 MHz" to 1200000 and "3.84 KHz"
    /// to 3840. The largest entry, 48000000, fits easily in a uint.
    /// </summary>
    class JTAGClockList
    {
         static internal Dictionary<string, uint> ListofClocks = new Dictionary<string, uint>()
        {
            {"1 Hz" , 1},
            {"2 Hz" , 2},
            {"4 Hz" , 4},
            {"8 Hz" , 8},
            {"10 Hz" , 10},
            {"12 Hz" , 12},
            {"20 Hz" , 20},
            {"24 Hz" , 24},
            {"40 Hz" , 40},
            {"48 Hz" , 48},
            {"80 Hz" , 80},
            {"96 Hz" , 96},
            {"100 Hz" , 100},
            {"144 Hz" , 144},
            {"192 Hz" , 192},
            {"384 Hz" , 384},
            {"600 Hz" , 600},
            {"1.2 KHz" , 1200},
            {"2 KHz" , 2000},
            {"3.84 KHz" , 3840},
            {"6 KHz" , 6000},
            {"12 KHz" , 12000},
            {"24 KHz" , 24000},
            {"48 KHz" , 48000},
            {"96 KHz" , 96000},
            {"192 KHz" , 192000},
            {"384 KHz" , 384000},
            {"600 KHz" , 600000},
            {"1.2 MHz" , 1200000},
            {"3.84 MHz" , 3840000},
            {"6 MHz" , 6000000},
            {"12 MHz" , 12000000},
            {"24 MHz" , 24000000},
            {"48 MHz" , 48000000},
        };
    }
    #endregion

    #region JTAGClockConverter
    public class JTAGClockConverter : StringConverter
    {
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            return true;
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            // The grid lists only the text labels; the matching Hz value stays in ListofClocks,
            // keyed by the label that was chosen.
            return new StandardValuesCollection(JTAGClockList.ListofClocks.Keys);
        }
    }
    #endregion

    #region ExportersList
    /// <summary>
    /// The array starts with no entries, and ExporterConverter marks its values exclusive, so the
    /// dropdown offers no choices until this array holds names.
    /// </summary>
    class ExportersList
    {
        // Names of the SREC exporters that the ECU application can be taken from.
        static internal string[] ListofExporters = new string[0];
    }
    #endregion

    #region ExporterConverter
    public class ExporterConverter : StringConverter
    {
        public override Boolean GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override Boolean GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            return true;
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            // The array is read on each call, so a newly assigned array shows up the next time the
            // dropdown opens.
            return new StandardValuesCollection(ExportersList.ListofExporters);
        }
    }
    #endregion

    #region EventAdder
    public static class EventAdder
    {
        /// <summary>
        /// Appends the event template of a blueprint to moduleText, with its event name and ID
        /// placeholders filled.
        /// </summary>
        public static void AddEvent(string eventTemplate, ref string moduleText, string eventName, uint eventId)
        {
            // Replace swaps every occurrence of each placeholder, and moduleText is passed by ref
            // because strings are immutable, so the caller's string is rebuilt. For example, the
            // template "E_<<EVENT_NAME>>=<<EVENT_ID>>;" with "Tick" and 5 appends "E_Tick=5;".
            moduleText += eventTemplate.Replace("<<EVENT_NAME>>", eventName).Replace("<<EVENT_ID>>", eventId.ToString());
        }
    }
    #endregion


    /// <summary>
    /// Both constructors route through InitBase, so access and obj are set whichever one is used.
    /// </summary>
    public class torneTec_EIF_Characteristics : IFExportA2L_IFDATA
    {

        private Access access;
        private IFMessages IFMsg;
        /// <summary>
        /// This overload is the only one that also stores IFMsg.
        /// </summary>
        public torneTec_EIF_Characteristics(Access access, IFMessages IFMsg, IObjectBase obj)
        {
            this.IFMsg = IFMsg;
            InitBase(access, obj);


        }
        public torneTec_EIF_Characteristics(Access access, Dictionary<string, object> values, IObjectBase obj)
        {
            InitBase(access, obj);


        }
        private IObjectBase obj;
        /// <summary>
        /// Stores the state the two constructors share; IFMsg is handled outside it.
        /// </summary>
        private void InitBase(Access access, IObjectBase obj)
        {

            this.access = access;
            this.obj = obj;

        }


        #region IFExportA2L_IFDATA Members
        private string name;
        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
            }
        }

        private string description;
        public string Description
        {
            get
            {
                return description;
            }
            set
            {
                description = value;
            }
        }

        /// <summary>
        /// Returns an empty string for any input, so this object adds no text to the A2L module it
        /// is asked for.
        /// </summary>
        public string GetA2LModule(object a2lObj, object applObj, int moduleNo, string SWModuleName)
        {
            return "";
        }


        #endregion
    }

}
