using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using torneTec.EIF;
using torneTec.EIF.GUI.Definitions.Interfaces;
using torneTec.EIF.GUI.Exporter.A2L;
using TorneTec.Hbc.Data;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Does the host's part for a test: a kernel with the plug-in's IF_DATA types and a project
/// copied into a fresh project folder, the GUI configuration set, and the exporter configured.
/// </summary>
class Host
{
    public readonly Access Access = new Access();
    public readonly GuiConfiguration Tool = new GuiConfiguration();
    public readonly ExporterA2L Exporter = new ExporterA2L(null);
    public readonly string ProjectFolder = Path.Combine(TestFolder, Guid.NewGuid().ToString("N"));
    public readonly IObjectBase Configuration;
    public ConfigDialogCtrlA2L Page;
    public Control[] Controls;

    /// <summary>
    /// The project folders of one test run, removed again when the tests end.
    /// </summary>
    static readonly string TestFolder = Path.Combine(Path.GetTempPath(), "a2ltest" + Guid.NewGuid().ToString("N"));

    static Host()
    {
        // The tests run in their own application domain where the runner offers one, else in
        // the process's.
        AppDomain.CurrentDomain.DomainUnload += RemoveTestFolder;
        AppDomain.CurrentDomain.ProcessExit += RemoveTestFolder;
    }

    static void RemoveTestFolder(object sender, EventArgs e)
    {
        if (Directory.Exists(TestFolder))
        {
            Directory.Delete(TestFolder, true);
        }
    }

    public Host(string project = "SampleProject.xml")
    {
        string binFolder = AppDomain.CurrentDomain.BaseDirectory;
        Environment.CurrentDirectory = binFolder;
        Directory.CreateDirectory(ProjectFolder);
        File.Copy(Path.Combine(binFolder, "Source.a2l"), Path.Combine(ProjectFolder, "Source.a2l"));
        Access.Load(Path.Combine(binFolder, "Config", "ExporterA2L_IF_DATA.xml"));
        Access.Load(Path.Combine(binFolder, project));
        GuiConfiguration.ManagementAccess = Access;
        GuiConfiguration.KernelAccess = Access;
        GuiConfiguration.ProjectFolder = ProjectFolder;
        Exporter.Config(Tool, null);
        Configuration = Access.Find("a2l");
    }

    public T Get<T>(IObjectBase obj, string name)
    {
        return Access.DataAspect.GetDataAccessor<T>(name).GetValue(obj);
    }

    public void Set<T>(IObjectBase obj, string name, T value)
    {
        Access.DataAspect.GetDataAccessor<T>(name).SetValue(obj, value);
    }

    /// <summary>
    /// Opens the wizard page as the host does, with the defaults put into its controls.
    /// </summary>
    public ConfigDialogCtrlA2L Open()
    {
        object[] defValues;
        Page = (ConfigDialogCtrlA2L)Exporter.GetControls(Configuration, out Controls, out defValues);
        for (int i = 0; i < Controls.Length; i++)
        {
            Controls[i].Text = (string)defValues[i];
        }
        return Page;
    }

    /// <summary>
    /// Checks the rows of these IF_DATA types, validates the page with these file names and
    /// hands its parameters to the exporter; gives what GetValidatedParams answered.
    /// </summary>
    public bool? Accept(string exportName, string sourceName, params string[] checkedTypes)
    {
        foreach (string ifDataType in checkedTypes)
        {
            Row(ifDataType).Cells[Page.ColSelected.Index].Value = true;
        }
        Controls[0].Text = exportName;
        Controls[1].Text = sourceName;
        object pageParams;
        Control invalidCtrl;
        bool? valid = ((IFWizChildControls)Page).GetValidatedParams(out pageParams, out invalidCtrl, false);
        Exporter.SetParameters(Configuration, pageParams);
        return valid;
    }

    public string Perform()
    {
        return Messages(() => Exporter.Perform(Tool, Configuration));
    }

    public string Output(string name = "out.a2l")
    {
        return File.ReadAllText(Path.Combine(ProjectFolder, "EngineCtrl", "Export", name));
    }

    public IObjectBase IFData(string ifDataType)
    {
        return (IObjectBase)Row(ifDataType).Tag;
    }

    public void Relate(string parentId, string relation, params string[] childIds)
    {
        Access.DataAspect.GetRelationAccessor(relation, null).Set(Access.Find(parentId), childIds.Select(Access.Find));
    }

    public DataGridViewRow Row(string ifDataType)
    {
        foreach (DataGridViewRow row in Page.DataGridViewA2LInformation.Rows)
        {
            if ((string)row.Cells[Page.ColInformationType.Index].Value == ifDataType)
            {
                return row;
            }
        }
        return null;
    }

    /// <summary>
    /// Runs the action and returns what the plug-in wrote as messages.
    /// </summary>
    public static string Messages(Action action)
    {
        TextWriter stdout = Console.Out;
        StringWriter messages = new StringWriter();
        Console.SetOut(messages);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(stdout);
        }
        return messages.ToString();
    }
}
