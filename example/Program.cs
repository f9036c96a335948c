// Does the host program's part for the A2L exporter plug-in: Example.exe PROJECT.xml
using System;
using System.IO;
using System.Windows.Forms;
using torneTec.EIF;
using torneTec.EIF.GUI.Definitions.Interfaces;
using torneTec.EIF.GUI.Exporter.A2L;
using TorneTec.Hbc.Data;

static class Program
{
    /// <summary>
    /// Windows Forms needs a single-threaded apartment on the thread that runs the message loop in
    /// Application.Run.
    /// </summary>
    [STAThread]
    static void Main(string[] args)
    {
        // args[0] is made absolute before the working directory changes on the next line, so a
        // relative project path still names the file given on the command line. With no argument
        // this line throws.
        string project = Path.GetFullPath(args[0]);
        // From here on, relative paths such as "Config" on the next lines resolve against the
        // executable's folder.
        Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
        Access access = new Access();
        access.Load(Path.Combine("Config", "ExporterA2L_IF_DATA.xml"));
        access.Load(project);
        // These static settings are what the plug-in reads back through GuiConfiguration, so they
        // are set before exporter.Config is called.
        GuiConfiguration.ManagementAccess = access;
        GuiConfiguration.KernelAccess = access;
        GuiConfiguration.ProjectFolder = Path.GetDirectoryName(project);

        GuiConfiguration tool = new GuiConfiguration();
        ExporterA2L exporter = new ExporterA2L(null);
        exporter.Config(tool, null);
        IDataAccessor<string> datName = access.DataAspect.GetDataAccessor<string>("Name");

        // Each A2L exporter configuration gets its own window. Application.Run blocks until that
        // window closes, so the windows appear one after another.
        foreach (IObjectBase configuration in access.FindAll("torneTec_EIF_Exporter_File_A2L"))
        {
            Control[] controls;
            object[] defValues;
            Control page = (Control)exporter.GetControls(configuration, out controls, out defValues);
            for (int i = 0; i < controls.Length; i++)
            {
                // Each default value is cast to string, so defValues must run parallel to controls
                // and hold only strings.
                controls[i].Text = (string)defValues[i];
            }
            page.Visible = true;

            // The client area is the page plus an 8-pixel margin on each side and 48 pixels below
            // for the buttons. For a 400×300 page that gives 416×348, with the buttons at y 316.
            Form window = new Form { Text = exporter.GetStepName(datName.GetValue(configuration)), ClientSize = new System.Drawing.Size(page.Width + 16, page.Height + 48) };
            page.Location = new System.Drawing.Point(8, 8);
            Button export = new Button { Text = "Export", Location = new System.Drawing.Point(page.Width - 150, page.Height + 16) };
            Button cancel = new Button { Text = "Cancel", Location = new System.Drawing.Point(page.Width - 70, page.Height + 16) };
            export.Click += (sender, e) =>
            {
                object pageParams;
                Control invalidCtrl;
                // The result is a bool?, so false and null both keep the window open without
                // exporting.
                if (((IFWizChildControls)page).GetValidatedParams(out pageParams, out invalidCtrl, true) != true)
                {
                    return;
                }
                // The parameters are set first so that GetProperties and Perform work on the
                // values just validated.
                exporter.SetParameters(configuration, pageParams);
                foreach (string line in exporter.GetProperties(configuration))
                {
                    Console.WriteLine(line);
                }
                exporter.Perform(tool, configuration);
                window.Close();
            };
            cancel.Click += (sender, e) => window.Close();
            window.Controls.AddRange(new Control[] { page, export, cancel });
            Application.Run(window);
        }
        // RemoveAll runs only after the last window has closed.
        exporter.RemoveAll();
    }
}
