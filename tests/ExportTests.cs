/*
 * Exercises ExporterA2L end to end through the test Host. Each test builds a fresh project folder
 * and opens the wizard page. It ticks IF_DATA rows, validates the page with the given file names
 * and passes the parameters to the exporter. It then calls Perform and checks either the messages
 * printed to standard output or the file written under EngineCtrl/Export. Tests share Config
 * templates and Source.a2l from the binary folder but never each other's project folders.
 */
using System.IO;
using Xunit;

/// <summary>
/// ExporterA2L.Perform: where the file goes, what it holds, and when it writes nothing.
/// </summary>
public class ExportTests
{
    [Fact]
    public void Export_WithoutSourceA2L_WritesTemplatesAndNumberedModules_IntoTheApplicationsExportFolder()
    {
        var host = new Host();
        // This value is changed before Open, so the page is built from it.
        host.Set(host.Access.Find("tagChar"), "Value", "XCP");
        host.Open();
        Assert.True(host.Accept("out.a2l", "", "XCP", "JTAG_OCDS_BYPASS", "torneTec_INTERNAL_BYPASS"));

        // An empty string means Perform printed no message at all.
        Assert.Equal("", host.Perform());

        string output = host.Output();
        Assert.StartsWith(File.ReadAllText(Path.Combine("Config", "ExporterA2L_begin_Project.a2t")), output);
        Assert.EndsWith(File.ReadAllText(Path.Combine("Config", "ExporterA2L_end_Project.a2t")), output);
        // The assertions expect the module of torneTec_INTERNAL_BYPASS numbered 1 and placed
        // before JTAG_OCDS_BYPASS numbered 2, even though JTAG_OCDS_BYPASS was ticked first.
        int internalBypass = output.IndexOf("/begin MODULE torneTec_INTERNAL_BYPASS_1 ");
        int jtag = output.IndexOf("/begin MODULE JTAG_OCDS_BYPASS_2 ");
        Assert.True(internalBypass > 0 && jtag > internalBypass);
        Assert.DoesNotContain("@", output);
        Assert.DoesNotContain("<<", output);

        // A second Perform into the same export file reports that it overwrote it.
        Assert.Contains("out.a2l' was overwritten", host.Perform());
    }

    [Fact]
    public void Export_IntoSourceA2L_PutsTheModulesBeforeItsFirstModule()
    {
        var host = new Host();
        host.Open();
        Assert.True(host.Accept("out.a2l", "Source.a2l", "JTAG_OCDS_BYPASS"));

        host.Perform();

        string source = File.ReadAllText(Path.Combine(host.ProjectFolder, "Source.a2l"));
        int firstModule = source.IndexOf("\n  /begin MODULE");
        string output = host.Output();
        // The source text up to the newline before its first module is followed by two CRLFs and
        // then the new module. The source resumes from that newline after the new module's end
        // line.
        Assert.StartsWith(source.Substring(0, firstModule) + "\r\n\r\n\n  /begin MODULE JTAG_OCDS_BYPASS_1 ", output);
        Assert.EndsWith("/end MODULE\n" + source.Substring(firstModule), output);
    }

    [Fact]
    public void Export_SkipsOrFails_WithItsMessage_AndWritesNothing()
    {
        var host = new Host();
        host.Open();
        host.Accept("out.a2l", "", "JTAG_OCDS_BYPASS");

        // Each setting is restored right after its check, so every message comes from one
        // condition alone.
        host.Set(host.Configuration, "Enabled", false);
        Assert.Contains("Skipped the Exporter 'Exporter.A2L (1)' because it was not selected.", host.Perform());
        host.Set(host.Configuration, "Enabled", true);

        host.Set(host.Configuration, "ExportFileName", "");
        Assert.Contains("Skipped the Exporter 'Exporter.A2L (1)' because it was not configured.", host.Perform());
        host.Set(host.Configuration, "ExportFileName", "out.a2l");

        // This source has a PROJECT block but no module, so there is nowhere to insert the new
        // modules.
        File.WriteAllText(Path.Combine(host.ProjectFolder, "NoModule.a2l"), "ASAP2_VERSION 1 71\n/begin PROJECT P \"\"\n/end PROJECT\n");
        host.Set(host.Configuration, "SourceFileName", "NoModule.a2l");
        Assert.Contains("'/begin MODULE' line was not found", host.Perform());

        // None of the three runs left an export file behind.
        Assert.False(File.Exists(Path.Combine(host.ProjectFolder, "EngineCtrl", "Export", "out.a2l")));
    }
}
