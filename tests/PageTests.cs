/*
 * Drives the A2L configuration page through the Host fixture. Open builds a ConfigDialogCtrlA2L
 * with one grid row per type, and host.Controls[0] and [1] are the export and source file name
 * boxes. GetValidatedParams checks those boxes and returns a parameters dictionary, which the
 * tests pass on to the exporter. The tests also read back what the page writes into the IF_DATA
 * objects and the configuration. Calling Open again on the same Host rebuilds the page from the
 * changed data model.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using torneTec.EIF.GUI.Definitions.Interfaces;
using torneTec.EIF.GUI.Exporter.A2L;
using TorneTec.Hbc.Data;
using Xunit;

/// <summary>
/// The wizard page: its rows, its validation and the parameters it hands to the exporter.
/// </summary>
public class PageTests
{
    [Fact]
    public void Page_HasOneSortedRowPerIFDataType_WithTheModulesOfferingIt_AndADefaultExportName()
    {
        var host = new Host();
        ConfigDialogCtrlA2L page = host.Open();

        // Reads each row's type name in grid order; the expected order is alphabetical.
        var types = page.DataGridViewA2LInformation.Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells[page.ColInformationType.Index].Value);
        Assert.Equal(new[] { "Characteristics", "JTAG_OCDS_BYPASS", "torneTec_INTERNAL_BYPASS" }, types);
        // Each IF_DATA row's module combo lists only the modules offering that type.
        Assert.Equal(new[] { "JtagBypass" }, ((DataGridViewComboBoxCell)host.Row("JTAG_OCDS_BYPASS").Cells[page.ColSWModule.Index]).DataSource);
        Assert.Equal(new[] { "InternalBypass" }, ((DataGridViewComboBoxCell)host.Row("torneTec_INTERNAL_BYPASS").Cells[page.ColSWModule.Index]).DataSource);
        // Only the IF_DATA rows have an editable config cell.
        Assert.True(host.Row("Characteristics").Cells[page.ColConfig.Index].ReadOnly);
        Assert.False(host.Row("JTAG_OCDS_BYPASS").Cells[page.ColConfig.Index].ReadOnly);
        // With no configuration name set, the default export name carries (1); once Name is Export
        // and the page reopens, it becomes EngineCtrl_Export.a2l.
        Assert.Equal("EngineCtrl_(1).a2l", host.Controls[0].Text);

        host.Set(host.Configuration, "Name", "Export");
        host.Open();
        Assert.Equal("EngineCtrl_Export.a2l", host.Controls[0].Text);
    }

    [Fact]
    public void ValidPage_WritesEachRowsModuleAndValues_AndTheExporterKeepsBothFileNames()
    {
        var host = new Host();
        host.Open();
        object pageParams;
        Control invalidCtrl;
        host.Controls[0].Text = "sub/out.a2l";
        host.Controls[1].Text = "Source.a2l";

        Assert.True(((IFWizChildControls)host.Page).GetValidatedParams(out pageParams, out invalidCtrl, false));

        var parameters = (Dictionary<string, object>)pageParams;
        // The forward slash typed into the box comes back as a backslash.
        Assert.Equal("sub\\out.a2l", parameters["textBoxExportFileName"]);
        Assert.Equal("Source.a2l", parameters["textBoxSourceFileName"]);
        IObjectBase jtag = host.IFData("JTAG_OCDS_BYPASS");
        Assert.Equal("JtagBypass", host.Get<string>(jtag, "SWModule"));
        // Validation writes each row's chosen module and values into its IF_DATA object, for
        // example the tool RAM start 0x70000000.
        Assert.Equal(0x70000000UL, host.Get<ulong>(jtag, "dsswm_toolram_0_start"));
        Assert.Equal("InternalBypass", host.Get<string>(host.IFData("torneTec_INTERNAL_BYPASS"), "SWModule"));

        host.Exporter.SetParameters(host.Configuration, pageParams);
        // The exporter lists the source file before the export file.
        Assert.Equal(new[] { "Source A2L file: Source.a2l", "Export A2L file: sub\\out.a2l" }, host.Exporter.GetProperties(host.Configuration));

        // A file already at the export path is left untouched when the page validates again.
        string existing = Path.Combine(host.ProjectFolder, "sub", "out.a2l");
        Directory.CreateDirectory(Path.GetDirectoryName(existing));
        File.WriteAllText(existing, "kept");
        Assert.True(((IFWizChildControls)host.Page).GetValidatedParams(out pageParams, out invalidCtrl, false));
        Assert.Equal("kept", File.ReadAllText(existing));
    }

    [Fact]
    public void CheckingARow_EnablesItsIFData()
    {
        var host = new Host();
        host.Open();
        IObjectBase jtag = host.IFData("JTAG_OCDS_BYPASS");
        Assert.False(host.Get<bool>(jtag, "Enabled"));

        // Setting the check cell alone flips Enabled; no validation step is needed.
        host.Row("JTAG_OCDS_BYPASS").Cells[host.Page.ColSelected.Index].Value = true;

        Assert.True(host.Get<bool>(jtag, "Enabled"));
    }

    [Fact]
    public void Page_KeepsSavedIFDataOfOfferedTypes_AndMarksTheOthersDeleted()
    {
        var host = new Host();
        IObjectBase saved = host.Access.Find("a2lInt");
        host.Set(saved, "DsEcuIntSvcExtToolCfg", 0x1234UL);
        host.Open();
        // The saved IF_DATA object is reused rather than replaced, so its stored value survives
        // Open.
        Assert.Same(saved, host.IFData("torneTec_INTERNAL_BYPASS"));
        Assert.Equal(0x1234UL, host.Get<ulong>(saved, "DsEcuIntSvcExtToolCfg"));

        // After this relation change and a new Open, the type gets no row, and the saved object is
        // flagged IsDeleted and dropped from the configuration's IF_DATA children.
        host.Relate("swmInt", "torneTec_EIF_Tag");
        host.Open();

        Assert.Null(host.Row("torneTec_INTERNAL_BYPASS"));
        Assert.True(host.Get<bool>(saved, "IsDeleted"));
        Assert.DoesNotContain(saved, host.Access.DataAspect.GetRelationAccessor("torneTec_EIF_Exporter_File_A2L_IF_DATA", null).Children(host.Configuration));
    }

    /// <summary>
    /// An empty or wildcard export name fails at the export box (index 0); a source that is not
    /// .a2l or does not exist fails at the source box (index 1).
    /// </summary>
    [Theory]
    [InlineData("", "", 0)]
    [InlineData("out*.a2l", "", 0)]
    [InlineData("out.a2l", "Source.txt", 1)]
    [InlineData("out.a2l", "Missing.a2l", 1)]
    public void Page_RefusesABadFileName_AtItsTextBox(string exportName, string sourceName, int invalidIndex)
    {
        var host = new Host();
        host.Open();
        object pageParams;
        Control invalidCtrl;
        host.Controls[0].Text = exportName;
        host.Controls[1].Text = sourceName;

        Assert.False(((IFWizChildControls)host.Page).GetValidatedParams(out pageParams, out invalidCtrl, false));

        Assert.Same(host.Controls[invalidIndex], invalidCtrl);
        // On failure no parameters are handed back.
        Assert.Null(pageParams);
    }

    [Fact]
    public void Page_RewritesARelativeSourceName_RelativeToTheProjectFolder()
    {
        var host = new Host();
        host.Open();

        // The source name is stored collapsed and relative, so .\sub\..\Source.a2l becomes
        // Source.a2l.
        Assert.True(host.Accept("out.a2l", ".\\sub\\..\\Source.a2l"));

        Assert.Equal("Source.a2l", host.Controls[1].Text);
    }

    /// <summary>
    /// Repeated or forward slashes fold to one backslash and a trailing one is added. A leading \\
    /// is kept for a UNC share but dropped before a drive letter, so \\C:\x gives C:\x\.
    /// </summary>
    [Theory]
    [InlineData("a//b\\\\c", "a\\b\\c\\")]
    [InlineData("\\\\server\\share\\", "\\\\server\\share\\")]
    [InlineData("\\\\C:\\x", "C:\\x\\")]
    [InlineData("\\home\\\\x/", "\\home\\x\\")]
    public void FixPath_FoldsSeparatorsIntoOneBackslash_AndKeepsAUncOrRootedStart(string dir, string expected)
    {
        Assert.Equal(expected, ConfigDialogCtrlA2L.FixPath(dir));
    }
}
