/*
 * Exports A2L files for an exporter configuration and supplies the matching wizard page. Config
 * must run first: it fetches the management and kernel access from the GUI configuration object
 * and caches the accessors that GetProperties, GetControls, SetParameters and the private helpers
 * read, while Perform fetches its own copies and works on its own. GetControls collects the
 * distinct IF_DATA tag values of the SW modules of the exporter's application and generates one
 * A2L IF_DATA object per value. It merges these with the saved ones and fills a cached dialog
 * grid, and SetParameters writes the file names back. Perform turns each enabled IF_DATA into
 * module text through a class found by reflection, then writes it into a source A2L file or
 * between two template files.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using torneTec.EIF.GUI.Definitions.Interfaces;
using torneTec.EIF.Messages.Definitions;
using torneTec.EIF.Messages.Definitions.Interfaces;
using TorneTec.Hbc.Data;

namespace torneTec.EIF.GUI.Exporter.A2L
{
    using Object = torneTec.EIF.Object.Object;

    public class ExporterA2L : IFExport, IFExportChildren
    {
        object baseObject;
        /// <summary>
        /// Entity type names of A2L IF_DATA objects are this prefix plus the IF_DATA tag value:
        /// GetControls prepends it to get a generator, and Perform and the grid strip it again to
        /// get the bare type name.
        /// </summary>
        readonly string if_data_types_prefix = "torneTec_EIF_Exporter_File_A2L_";
        /// <summary>
        /// Set by Config and used by GetControls and SetParameters for transactions and generators;
        /// Perform declares local copies instead.
        /// </summary>
        private Access access;
        private Access kernel;
        private Container Handle;

        /// <summary>
        /// The capturing group makes Regex.Split return the matched text too, so a split at the
        /// first match yields three parts: the text before, the whitespace plus '/begin MODULE',
        /// and the rest.
        /// </summary>
        private static Regex regexModuleBegin = new Regex(@"(\s*/begin\s*MODULE)", RegexOptions.Compiled);

        /// <summary>
        /// One dialog per configuration object, reused on later GetControls calls, which lets
        /// SetParameters tell which configurations have been shown; RemoveAll empties it.
        /// </summary>
        Dictionary<IObjectBase, ConfigDialogCtrlA2L> createdDialogs = new Dictionary<IObjectBase, ConfigDialogCtrlA2L>() { };

        public ExporterA2L(object baseObject)
        {
            this.baseObject = baseObject;
        }

        /// <summary>
        /// These accessors and the relation accessors below stay null until Config has run.
        /// </summary>
        private IDataAccessor<bool> datEnabled;
        private IDataAccessor<string> datSWModule;
        private IDataAccessor<string> datExportFileName;
        private IDataAccessor<string> datSourceFileName;

        /// <summary>
        /// Replaced in each pass of the GetControls loop by the generator of the current IF_DATA
        /// type.
        /// </summary>
        IGenerator<IObjectBase> genIF_DATA;

        private IRelationAccessor relA2L_IF_DATAs;
        private IRelationAccessor relExporterApplication;
        private IRelationAccessor relApplication2SWModule;
        private IRelationAccessor relTags;

        private IDataAccessor<string> datName;
        private IDataAccessor<string> datValue;
        private IDataAccessor<bool> datIsDeleted;
        private IDataAccessor<string> datEntityTypeName;

        private readonly string moduleStr = "Exporter.A2L";

        /// <summary>
        /// Neither Tool nor parent is read. The relation accessors are bound to Handle, which
        /// carries the management access under its type and the kernel access under the name
        /// DataKernel.
        /// </summary>
        public void Config(object Tool, Control parent)
        {
            Object configurationD = Object.CreateObject<Object>("torneTec.EIF.GuiConfiguration");
            IFGUILibrary igui = Object.GetInterface<IFGUILibrary>(configurationD);
            access = igui.GetManagementAccess() as Access;
            kernel = igui.GetKernelAccess() as Access;

            Handle = new Container("torneTec_EIF_GUI_Exporter_A2L", "");
            Handle.Add(typeof(Access), access);
            Handle.Add("DataKernel", typeof(Access), kernel);

            datName = access.DataAspect.GetDataAccessor<string>("Name");
            datValue = access.DataAspect.GetDataAccessor<string>("Value");
            datSWModule = access.DataAspect.GetDataAccessor<string>("SWModule");
            datEnabled = access.DataAspect.GetDataAccessor<bool>("Enabled");
            datExportFileName = access.DataAspect.GetDataAccessor<string>("ExportFileName");
            datSourceFileName = access.DataAspect.GetDataAccessor<string>("SourceFileName");

            relA2L_IF_DATAs = access.DataAspect.GetRelationAccessor("torneTec_EIF_Exporter_File_A2L_IF_DATA", Handle);
            relExporterApplication = access.DataAspect.GetRelationAccessor("torneTec_EIF_Datahandler_Exporter_Application", Handle);
            relApplication2SWModule = access.DataAspect.GetRelationAccessor("torneTec_EIF_Datahandler_ACM_SWModule", Handle);
            relTags = access.DataAspect.GetRelationAccessor("torneTec_EIF_Tag", Handle);

            datIsDeleted = access.DataAspect.GetDataAccessor<bool>("IsDeleted");
            datEntityTypeName = access.DataAspect.GetDataAccessor<string>("EntityTypeName");
        }

        /// <summary>
        /// Every step runs inside one read transaction on the management access, and each early
        /// return ends it first. Skips are reported as Info and failures as Error, but a missing
        /// application returns with no message.
        /// </summary>
        public void Perform(object Tool, object exporter)
        {
            Object configurationD = Object.CreateObject<Object>("torneTec.EIF.GuiConfiguration");
            IFGUILibrary igui = Object.GetInterface<IFGUILibrary>(configurationD);
            Access access = igui.GetManagementAccess() as Access;
            Access kernel = igui.GetKernelAccess() as Access;

            Container Handle = new Container("torneTec_EIF_GUI_Exporter_A2L", "");
            Handle.Add(typeof(Access), access);
            Handle.Add("DataKernel", typeof(Access), kernel);

            IDataAccessor<string> datEntityTypeName = access.DataAspect.GetDataAccessor<string>("EntityTypeName");
            IDataAccessor<bool> datEnabled = access.DataAspect.GetDataAccessor<bool>("Enabled");
            IDataAccessor<string> datName = access.DataAspect.GetDataAccessor<string>("Name");
            IDataAccessor<string> datExportFileName = access.DataAspect.GetDataAccessor<string>("ExportFileName");
            IDataAccessor<string> datSourceFileName = access.DataAspect.GetDataAccessor<string>("SourceFileName");
            IDataAccessor<string> datSWModule = access.DataAspect.GetDataAccessor<string>("SWModule");

            IRelationAccessor relExporterApplication = access.DataAspect.GetRelationAccessor("torneTec_EIF_Datahandler_Exporter_Application", Handle);
            IRelationAccessor relA2L_IF_DATAs = access.DataAspect.GetRelationAccessor("torneTec_EIF_Exporter_File_A2L_IF_DATA", Handle);

            IFMessages messages = Object.GetInterface<IFMessages>((Object)Tool);

            IObjectBase objEXPORTER = (IObjectBase)exporter;
            var trans = access.TransactionAspect.StartReadTransaction();

            String configName = datName.GetValue(objEXPORTER);

            if (!datEnabled.GetValue(objEXPORTER))
            {
                messages.AddMessage(MessageType.Info, moduleStr, null, "Skipped the Exporter '{0}' because it was not selected.", configName);
                access.TransactionAspect.EndReadTransaction(trans);
                return;
            }

            String fileExport = datExportFileName.GetValue(objEXPORTER);
            if (string.IsNullOrEmpty(fileExport))
            {
                messages.AddMessage(MessageType.Info, moduleStr, null, "Skipped the Exporter '{0}' because it was not configured.", configName);
                access.TransactionAspect.EndReadTransaction(trans);
                return;
            }

            // Only the first application child is used.
            IObjectBase objApplication = relExporterApplication.Children(objEXPORTER).FirstOrDefault();
            if (objApplication == null)
            {
                access.TransactionAspect.EndReadTransaction(trans);
                return;
            }

            // The application name also names the default Export subfolder used below.
            string export_appl_config = datName.GetValue(objApplication);

            // eventually fixing fileExport
            int idx = fileExport.LastIndexOf(@"\") + 1;
            // idx is one past the last backslash, or 0 when there is none, so for 'sub\out.a2l'
            // directorystr is 'sub\' and filenamestr is 'out.a2l'.
            String directorystr = fileExport.Substring(0, idx);
            String filenamestr = fileExport.Substring(idx);

            // if fileExport is relative without any folder
            if (!fileExport.Contains(@"\"))
            {
                // A bare file name such as 'out.a2l' goes to the Export folder of the application
                // inside the project folder, giving <project>\App1\Export\out.a2l when the
                // application is named App1.
                directorystr = igui.GetProjectFolder() + @"\";
                directorystr = directorystr + export_appl_config + @"\Export\";
                fileExport = directorystr + fileExport;
            }
            else if (fileExport.StartsWith(".") || (!fileExport.StartsWith(@"\") && fileExport.IndexOf(":") != 1)) // if fileExport is a relative folder
            {
                // Paths starting with '.' and paths with neither a leading backslash nor a drive
                // colon at index 1 are put under the project folder, so 'sub\out.a2l' becomes
                // <project>\sub\out.a2l; 'C:\x\out.a2l' and '\\srv\x\out.a2l' are kept as given.
                directorystr = igui.GetProjectFolder() + @"\" + directorystr;
                fileExport = directorystr + filenamestr;
            }

            // are folders very well defined?
            bool isFileExportOverwritten = false;
            // The overwrite flag can only be set when the folder already existed, since a folder
            // created here holds no file yet; it only adds an Info message after writing.
            if (!Directory.Exists(directorystr))
            {
                // create folder?
                try
                {
                    Directory.CreateDirectory(directorystr);
                }
                catch (Exception e)
                {
                    messages.AddMessage(MessageType.Error, moduleStr, null, "The Exporter '{2}' has failed. Could not create the folder: {0}. {1}", directorystr, e.Message, configName);
                    access.TransactionAspect.EndReadTransaction(trans);
                    return;
                }
            }
            else if (File.Exists(fileExport))
            {
                isFileExportOverwritten = true;
            }

            string A2L_data = "";

            var A2LIFDatas = relA2L_IF_DATAs.Children(objEXPORTER);
            int moduleCounter = 1; //counter for dynamic module number in A2LFileHead
            // The counter rises only for IF_DATA objects that are enabled and whose class was
            // found, so with three IF_DATA of which the second is disabled the modules get the
            // numbers 1 and 2.
            foreach (IObjectBase IF_DATA in A2LIFDatas)
            {
                if (datEnabled.GetValue(IF_DATA))
                {
                    // The stored entity type name carries the A2L prefix. With the prefix removed,
                    // for example "torneTec_EIF_Exporter_File_A2L_XYZ" becomes "XYZ", and the
                    // class looked up next is "IFDataObjects.torneTec_EIF_XYZ" in this assembly.
                    String objType = datEntityTypeName.GetValue(IF_DATA).Replace(if_data_types_prefix, "");
                    Type tyExporterToCast = Assembly.GetExecutingAssembly().GetType("IFDataObjects.torneTec_EIF_" + objType);
                    // The type must take (access, messages, IF_DATA) as constructor arguments. A
                    // type that is not found, or that does not implement IFExportA2L_IFDATA, is
                    // skipped silently through the null check.
                    IFExportA2L_IFDATA exporterToCast = tyExporterToCast == null ? null : Activator.CreateInstance(tyExporterToCast, new object[] { access, messages, IF_DATA }) as IFExportA2L_IFDATA;
                    if (exporterToCast != null)
                    {
                        string swModule = datSWModule.GetValue(IF_DATA);
                        // For some unknown reason, for high count of A2L modules, it might be that its number gets not correctly exported (rather a referenced Project MC) => Therefore we make it via a simple counter
                        A2L_data += exporterToCast.GetA2LModule(objEXPORTER, objApplication, moduleCounter++, swModule);
                    }
                }
            }

            // Unlike the export path, a source name without any backslash is looked up directly in
            // the project folder, not in the application's Export folder.
            string sourcefileexport = datSourceFileName.GetValue(objEXPORTER);
            if (!String.IsNullOrEmpty(sourcefileexport))
            {
                if (!sourcefileexport.Contains(@"\"))
                {
                    sourcefileexport = igui.GetProjectFolder() + @"\" + sourcefileexport;
                }
                else if (sourcefileexport.StartsWith(".") || (!sourcefileexport.StartsWith(@"\") && (sourcefileexport.IndexOf(":") != 1))) // if fileExport is a relative folder
                {
                    int srcIdx = sourcefileexport.LastIndexOf(@"\") + 1;
                    String srcDirectorystr = sourcefileexport.Substring(0, srcIdx);
                    String srcFilenamestr = sourcefileexport.Substring(srcIdx);

                    srcDirectorystr = igui.GetProjectFolder() + @"\" + srcDirectorystr;
                    sourcefileexport = srcDirectorystr + srcFilenamestr;
                }

                try
                {
                    string A2L_data_txt = A2L_data;
                    // The source file is read with Encoding.Default and without byte order mark
                    // detection.
                    using (StreamReader sr = new StreamReader(File.OpenRead(sourcefileexport), Encoding.Default, false))
                    {
                        A2L_data = sr.ReadToEnd();
                    }
                    // With a count of 2 only the first match splits the text; no match gives a
                    // single element, which is treated as an error below.
                    string[] strings = regexModuleBegin.Split(A2L_data, 2);
                    if (strings.Length == 3)
                    {
                        // The generated modules go in front of the first '/begin MODULE' after a
                        // blank line, so a source 'HEAD  /begin MODULE m' becomes 'HEAD', two line
                        // breaks, the module text, then '  /begin MODULE m'. Any read failure or
                        // missing marker returns before anything is written.
                        A2L_data = strings[0] + "\r\n\r\n" + A2L_data_txt + strings[1] + strings[2];
                    }
                    else
                    {
                        messages.AddMessage(MessageType.Error, moduleStr, null, "The Exporter '{0}' has failed. Error: '/begin MODULE' line was not found in the specified source A2L file. Please fix the source A2L file.", configName);
                        access.TransactionAspect.EndReadTransaction(trans);
                        return;
                    }						
                }
                catch (Exception e)
                {
                    messages.AddMessage(MessageType.Error, moduleStr, null, "The Exporter '{1}' has failed. Unable to read the source A2L file. Error: {0}", e.Message, configName);
                    access.TransactionAspect.EndReadTransaction(trans);
                    return;
                }
            }
            else
            {
                // Without a source file the module text is wrapped between the begin and end
                // template files from the Config folder; if either cannot be read, nothing is
                // written.
                Location loc = new Location("file://." + @"\Config\ExporterA2L_begin_Project.a2t");
                String A2L_txt = "";
                try
                {
                    using (StreamReader sr = new StreamReader(File.OpenRead(loc.GetFilePathAndName())))
                    {
                        A2L_txt = sr.ReadToEnd();
                    }
                    Location loc2 = new Location("file://." + @"\Config\ExporterA2L_end_Project.a2t");
                    string A2L_end_txt = "";
                    using (StreamReader sr = new StreamReader(File.OpenRead(loc2.GetFilePathAndName())))
                    {
                        A2L_end_txt = sr.ReadToEnd();
                    }
                    A2L_data = A2L_txt + A2L_data + A2L_end_txt;
                }
                catch (Exception e)
                {
                    messages.AddMessage(MessageType.Error, moduleStr, null, "The Exporter '{1}' has failed. Unable to read the template A2L files. Error: {0}", e.Message, configName);
                    access.TransactionAspect.EndReadTransaction(trans);
                    return;
                }
            }

            try
            {
                // FileMode.Create truncates an existing file, and the writer uses StreamWriter's
                // default UTF-8 encoding rather than the encoding used to read the source. A write
                // failure is reported, and the transaction is still ended below.
                using (StreamWriter sw = new StreamWriter(File.Open(fileExport, FileMode.Create)))
                {
                    sw.Write(A2L_data);
                }
                if (isFileExportOverwritten)
                {
                    messages.AddMessage(MessageType.Info, moduleStr, null, "The Exporter '{1}' output file '{0}' was overwritten.", fileExport, configName);
                }
            }
            catch (Exception e)
            {
                messages.AddMessage(MessageType.Error, moduleStr, null, "The Exporter '{2}' has failed. Could not create the exported file: {0}. Error: {1}", fileExport, e.Message, configName);
            }

            access.TransactionAspect.EndReadTransaction(trans);
            // Lets pending Windows Forms messages be processed before control returns to the
            // caller.
            Application.DoEvents();
        }



        /// <summary>
        /// Depends on the accessors set by Config. The source line appears only when a source file
        /// is set, while the export line is always present and shows '&lt;not defined&gt;' when
        /// empty.
        /// </summary>
        public List<string> GetProperties(object obj)
        {
            IObjectBase configuration = (IObjectBase)obj;

            List<string> items = new List<string>();

            string s = "Source A2L file: ";
            string sourcefileexport = datSourceFileName.GetValue(configuration);
            if (!string.IsNullOrEmpty(sourcefileexport))
            {
                s = s + sourcefileexport;
                items.Add(s);
            }
            
            s = "Export A2L file: ";
            string fileExport = datExportFileName.GetValue(configuration);
            if (string.IsNullOrEmpty(fileExport))
            {
                s = s + "<not defined>";
            }
            else
            {
                s = s + fileExport;
            }
            items.Add(s);

            return items;
        }

        /// <summary>
        /// Only drops the cached dialogs; the objects they edited are left unchanged.
        /// </summary>
        public void RemoveAll()
        {
            createdDialogs.Clear();
        }

        /// <summary>
        /// Requires Config to have run. It rebuilds the grid of the cached dialog inside one write
        /// transaction, switching to writing state only around each change and back to reading
        /// afterwards, and returns the dialog.
        /// </summary>
        public object GetControls(object obj, out Control[] controls, out object[] defValues)
        {
            IObjectBase configuration = (IObjectBase)obj;

            ConfigDialogCtrlA2L dlg = null;
            // The dialog is created once per configuration; a later call reuses it and clears its
            // rows below.
            if (!createdDialogs.TryGetValue(configuration, out dlg))
            {
                dlg = new ConfigDialogCtrlA2L(access);
                createdDialogs.Add(configuration, dlg);
            }

            // Grid changes are kept from reaching the data model while the rows are rebuilt;
            // MergeOldNewUpdateData switches this back on once the rows are filled.
            dlg.enableDataModelUpdate = false;
            dlg.DataGridViewA2LInformation.Rows.Clear();

            var trans = access.TransactionAspect.StartWriteTransaction(false);

            //! All A2L_IF_DATA linked to the selected EXPORT
            var oldA2L_IF_DATAs = new List<IObjectBase>(this.relA2L_IF_DATAs.Children(configuration));

            //! Get the APPLICATION to read the SW_MODULEs
            IObjectBase application = relExporterApplication.Children(configuration).FirstOrDefault();

            //! Get the SW_MODULE and IF_DATA from APPLICATION linked to selected EXPORT
            Dictionary<IObjectBase, List<string>> appIfDatas = GetIF_DataBySWModule(application);

            //! Get distinct IF_DATA types
            var listIfDatas = GetIF_DataFromSWModules(appIfDatas);

            //! Create A2L_IF_DATA as many as distinct IF_DATA are found
            List<IObjectBase> newA2L_IF_DATAs = new List<IObjectBase>();
            // A fresh IF_DATA object is generated for every distinct tag value on each call, even
            // when a saved one of that type exists; MergeOldNewUpdateData decides which of the two
            // is kept.
            foreach (string ifdata in listIfDatas)
            {
                this.genIF_DATA = access.DataAspect.GetGenerator<IObjectBase>(if_data_types_prefix + ifdata);
                access.TransactionAspect.SwitchToWritingState(trans);
                IObjectBase objTemp = genIF_DATA.Generate();
                access.TransactionAspect.SwitchToReadingState(trans);
                newA2L_IF_DATAs.Add(objTemp);
            }

            //! Update A2L_IF_DATA miror class in FW
            access.TransactionAspect.SwitchToWritingState(trans);
            // This relation content does not last: MergeOldNewUpdateData replaces it with Set.
            relA2L_IF_DATAs.Add(newA2L_IF_DATAs, configuration);
            access.TransactionAspect.SwitchToReadingState(trans);

            //! Merge new configuration with the saved one, remove in DB the IF_DATAs that are not anymore required
            MergeOldNewUpdateData(dlg, configuration, oldA2L_IF_DATAs, newA2L_IF_DATAs, appIfDatas, trans);
            // Rows are added in dictionary key order, so sorting by information type gives the
            // grid a fixed order by type.
            dlg.DataGridViewA2LInformation.Sort(dlg.DataGridViewA2LInformation.Columns[dlg.ColInformationType.Index],ListSortDirection.Ascending);

            //! Call default wizard callback for getting controls
            dlg.GetControls(out controls, out defValues);

            // Whatever the position of a control, the export file value goes to defValues[0] and
            // the source file value to defValues[1].
            if (controls != null)
            {
                for (int i = 0; i < controls.Length; i++)
                {
                    Control control = controls[i];
                    if (control.Name.Contains("ExportFileName"))
                    {
                        defValues[0] = datExportFileName.GetValue(configuration);
                        if (String.IsNullOrEmpty((string)defValues[0]))
                        {
                            string name = datName.GetValue(configuration);
                            // Keeps the text from the last "(" onward, with the parenthesis
                            // included, or the whole name when it holds no "(".
                            String configuration_Name = name.Substring(Math.Max(0, name.LastIndexOf('(')));
                            // For an application 'App1' and a configuration 'Export (ECU)' the
                            // default becomes 'App1_(ECU).a2l'; for a configuration 'Cfg' it
                            // becomes 'App1_Cfg.a2l'.
                            defValues[0] = datName.GetValue(application) + "_" + configuration_Name + ".a2l";
                        }
                    }
                    if (control.Name.Contains("SourceFileName"))
                    {
                        defValues[1] = datSourceFileName.GetValue(configuration);
                    }
                }
            }

            access.TransactionAspect.EndWriteTransaction(trans);

            return dlg;
        }

        public string GetStepName(string text)
        {
            return "Configure " + text;
        }

        /// <summary>
        /// Keys are matched by substring, so any key containing ExportFileName or SourceFileName is
        /// written, and each such value must be a string for the cast to succeed.
        /// </summary>
        public void SetParameters(object obj, object valuesDict)
        {
            if (valuesDict == null)
            {
                return;
            }
            ConfigDialogCtrlA2L dlg = null;
            IObjectBase configuration = (IObjectBase)obj;
            // Values are written only for configurations whose dialog was built by GetControls
            // since the last RemoveAll; for any other configuration the call does nothing.
            if (createdDialogs.TryGetValue(configuration, out dlg))
            {
                var trans = access.TransactionAspect.StartWriteTransaction();
                Dictionary<string, object> dict = (Dictionary<string, object>)valuesDict;
                object valueObj;
                foreach (string name in dict.Keys)
                {
                    if (dict.TryGetValue(name, out valueObj))
                    {
                        if (name.Contains("ExportFileName"))
                        {
                            datExportFileName.SetValue(configuration, (string)valueObj);
                        }
                        if (name.Contains("SourceFileName"))
                        {
                            datSourceFileName.SetValue(configuration, (string)valueObj);
                        }
                    }
                }
                access.TransactionAspect.EndWriteTransaction(trans);
            }
        }

        /// <summary>
        /// This method pairs each old IF_DATA with a new one of the same entity type. Old ones
        /// without a match are marked IsDeleted. The relation is then reset to the keys: matched
        /// old objects keep their saved settings, and only unmatched new objects are added. The new
        /// objects that did get matched stay out of the relation and are marked IsDeleted.
        /// </summary>
        private void MergeOldNewUpdateData(ConfigDialogCtrlA2L dlg, IObjectBase a2lObj, List<IObjectBase> oldA2L_IF_DATAs, List<IObjectBase> newA2L_IF_DATAs
            , Dictionary<IObjectBase, List<string>> IfDataBySWModule, IAccessTransaction iAccessTransaction)
        {
            //!find if the intrface types have changed
            Dictionary<IObjectBase, IObjectBase> relations = new Dictionary<IObjectBase, IObjectBase>();
            // Each old object is paired with the first new object of the same entity type; two old
            // objects of one type would both pair with that same new object.
            foreach (IObjectBase ifdata in new List<IObjectBase>(oldA2L_IF_DATAs) )
            {
                IObjectBase newifData = newA2L_IF_DATAs.Where(o => datEntityTypeName.GetValue(o) == datEntityTypeName.GetValue(ifdata)).FirstOrDefault();
                if (newifData != null)
                {
                    relations.Add(ifdata, newifData);
                }
                else
                {
                    access.TransactionAspect.SwitchToWritingState(iAccessTransaction);
                    datIsDeleted.SetValue(ifdata, true);
                    access.TransactionAspect.SwitchToReadingState(iAccessTransaction);
                }
            }

            // Example: old {A, B} and new {A2, C2}, where A and A2 share a type. A pairs with A2
            // and B is marked deleted. A2 is then marked deleted and C2 becomes a key with no
            // partner, so the relation ends as {A, C2}.
            foreach (IObjectBase ifdata in newA2L_IF_DATAs)
            {
                if (!relations.Values.Contains(ifdata))
                {
                    relations.Add(ifdata, null);
                }
                else
                {
                    access.TransactionAspect.SwitchToWritingState(iAccessTransaction);
                    datIsDeleted.SetValue(ifdata, true);
                    access.TransactionAspect.SwitchToReadingState(iAccessTransaction);
                }
            }

            //!Assign new list of keys to relation accessor
            access.TransactionAspect.SwitchToWritingState(iAccessTransaction);
            // Set replaces the children that GetControls added just before, so the relation ends
            // with exactly the dictionary keys.
            relA2L_IF_DATAs.Set(a2lObj, relations.Keys);
            access.TransactionAspect.SwitchToReadingState(iAccessTransaction);

            // One row per kept object. The bare type name put in the row is also the value
            // GetValues matches against the SW module tag values.
            foreach (IObjectBase ifdata in relations.Keys)
            {
                int rowIdx = dlg.DataGridViewA2LInformation.Rows.Add();
                dlg.DataGridViewA2LInformation.Rows[rowIdx].Tag = ifdata; //!Set the object as the tag of the row
                dlg.DataGridViewA2LInformation.Rows[rowIdx].Cells[dlg.ColSelected.Index].Value = datEnabled.GetValue(ifdata);
                String objType = datEntityTypeName.GetValue(ifdata).Replace(if_data_types_prefix, "");
                dlg.DataGridViewA2LInformation.Rows[rowIdx].Cells[dlg.ColInformationType.Index].Value = objType;

                string swModuleName = datSWModule.GetValue(ifdata);
                DataGridViewComboBoxCell cb = (DataGridViewComboBoxCell)dlg.DataGridViewA2LInformation.Rows[rowIdx].Cells[dlg.ColSWModule.Index];
                // GetValues may replace swModuleName so that the combo value is one of its items,
                // or empty when no SW module carries this type.
                cb.DataSource = GetValues(IfDataBySWModule, objType , ref swModuleName);
                cb.Value = swModuleName;

                // no config to do on this ifdata
                var attributes = access.DataAspect.GetDataAccessor<IEnumerable<string>>("DataAccessorNames").GetValue(ifdata).Except(new string[] { "DataAccessorNames", "EntityTypeName", "IsDeleted" , "Enabled" , "SWModule" });
                if (!attributes.Any())
                {
                    // set config cell to non editable
                    dlg.DataGridViewA2LInformation.Rows[rowIdx].Cells[dlg.ColConfig.Index] = new DataGridViewTextBoxCell();
                    dlg.DataGridViewA2LInformation.Rows[rowIdx].Cells[dlg.ColConfig.Index].ReadOnly = true;
                }
            }

            dlg.enableDataModelUpdate = true;
        }

        /// <summary>
        /// Get distinct IF_DATAs couple listed by interface (key) to the corresponding SW_MODULEs that contains the interface
        /// </summary>
        /// <param name="IfDataInterfacesBySWModule"></param>
        /// <returns></returns>
        private List<String> GetIF_DataFromSWModules(Dictionary<IObjectBase, List<String>> IfDataInterfacesBySWModule)
        {
            // Union of all lists without duplicates, in first-seen order: {M1: [X, Y], M2: [Y, Z]}
            // gives [X, Y, Z].
            List<string> ifData = new List<string>();
            foreach (IObjectBase swModule in IfDataInterfacesBySWModule.Keys)
            {
                var ifdataTypes = IfDataInterfacesBySWModule[swModule];
                foreach(string ifdataType in ifdataTypes)
                {
                    if (!ifData.Contains(ifdataType))
                    {
                        ifData.Add(ifdataType);
                    }
                }
            }
            return ifData;
        }

        private Dictionary<IObjectBase, List<string>> GetIF_DataBySWModule(IObjectBase appl)
        {
            //! IF_DATAs that contain the swModule
            Dictionary<IObjectBase, List<string>> dic = new Dictionary<IObjectBase, List<string>>();

            // Every SW module child of the application gets an entry, with an empty list when it
            // has no IF_DATA tag.
            IEnumerable<IObjectBase> swModules = relApplication2SWModule.Children(appl);
            foreach (IObjectBase swModule in swModules)
            {
                var IfDataPerSW = new List<string>();

                IEnumerable<IObjectBase> tags = relTags.Children(swModule);
                foreach (IObjectBase tag in tags)
                {
                    string tagName = datName.GetValue(tag);
                    string tagValue = datValue.GetValue(tag);
                    // Only tags named exactly IF_DATA count; their values are the bare IF_DATA
                    // type names, kept once per module.
                    if (tagName.CompareTo("IF_DATA") == 0 && !IfDataPerSW.Contains(tagValue))
                    {
                        IfDataPerSW.Add(tagValue);
                    }
                }

                dic.Add(swModule, IfDataPerSW);
            }

            return dic;
        }

        /// <summary>
        /// Collects the names of the SW modules whose tag list contains interfaceType, in
        /// dictionary order.
        /// </summary>
        private List<string> GetValues(Dictionary<IObjectBase, List<string>> ifDatasBySWModule, string interfaceType, ref string swModuleName)
        {
            List<string> allSWModules = new List<string>();
            foreach (IObjectBase swModule in ifDatasBySWModule.Keys)
            {
                var ifVersions = ifDatasBySWModule[swModule];
                if (ifVersions.Contains(interfaceType))
                {
                    allSWModules.Add(datName.GetValue(swModule));
                }
            }

            // A saved module name not in that list is replaced by the first name, or by an empty
            // string when the list is empty: for type Y with modules M1 [X] and M2 [X, Y], a saved
            // 'M1' becomes 'M2'.
            if (!allSWModules.Contains(swModuleName))
            {
                swModuleName = "";
                if (allSWModules.Count > 0)
                    swModuleName = allSWModules[0];
            }
            return allSWModules;
        }
    }
}
