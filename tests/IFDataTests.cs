/*
 * Exercises IF_DATA generation end to end through the Host fixture. Each test arranges the data
 * model with Set and Relate, then calls Open to build the page. It then calls Accept with an
 * export name, a source name and the IF_DATA types. Finally it calls Perform and reads the
 * generated text from Output or the messages Perform returns. Every test starts from a fresh Host,
 * so no state carries over between tests.
 */
using System.Collections.Generic;
using System.Linq;
using IFDataObjects;
using TorneTec.Hbc.Data;
using Xunit;

/// <summary>
/// The IF_DATA blocks that the IFDataObjects classes generate into the export.
/// </summary>
public class IFDataTests
{
    /// <summary>
    /// Splits on newline and trims each line, so indentation and a trailing carriage return are
    /// ignored. Matches keep their output order, which lets tests compare block order, and no match
    /// gives an empty array.
    /// </summary>
    static string[] Lines(string text, string start)
    {
        return text.Split('\n').Select(l => l.Trim()).Where(l => l.StartsWith(start)).ToArray();
    }

    [Fact]
    public void JtagBlock_TakesTheSymbols_TheChosenProcessorAndClock_AndAnEventPerServiceCall()
    {
        var host = new Host();
        host.Open();
        // The processor name and clock divider are set on the IF_DATA object itself, and the
        // PROCESSOR_TYPE and JTAG_CLOCK_DIVIDER lines below must echo them back.
        IObjectBase jtag = host.IFData("JTAG_OCDS_BYPASS");
        host.Set(jtag, "TargetProcessorName", "TriCore");
        host.Set(jtag, "JTAGClockDivider", 4u);
        host.Accept("out.a2l", "", "JTAG_OCDS_BYPASS");

        host.Perform();

        string output = host.Output();
        foreach (string line in new[] { "START_ADDRESS 0x70000000", "LENGTH 0x00002000", "MAX_NUMBER 16", "BITS 8", "PROCESSOR_TYPE \"TriCore\"",
            "PROCESSOR_ID 0x0031", "JTAG_CLOCK_DIVIDER 4", "HW_TRIGGER_ADDRESS 0x70001FFC" })
        {
            // Each line must appear with exactly eight spaces of indent and a trailing newline, so
            // this also pins its nesting depth in the block.
            Assert.Contains("        " + line + "\n", output);
        }
        // Task_10ms gets event number 1 and Task_100ms gets 2, in that order, and no other EVENT
        // line may be written.
        Assert.Equal(new[] { "/begin EVENT \"Task_10ms\" 1", "/begin EVENT \"Task_100ms\" 2" }, Lines(output, "/begin EVENT"));
    }

    [Fact]
    public void JtagBlock_TakesTheOnlyClock_OfAModuleThatOffersOne()
    {
        var host = new Host();
        // With only freq6 related as the module's tag, the block takes that single clock without a
        // divider being set, giving JTAG_CLOCK_DIVIDER 4.
        host.Relate("tagFrequencies", "torneTec_EIF_Tag", "freq6");
        host.Open();
        host.Accept("out.a2l", "", "JTAG_OCDS_BYPASS");

        host.Perform();

        Assert.Equal(new[] { "JTAG_CLOCK_DIVIDER 4" }, Lines(host.Output(), "JTAG_CLOCK_DIVIDER"));
    }

    [Theory]
    [InlineData(0UL, "BITS 1")]
    [InlineData(2UL, "BITS 16")]
    public void JtagBlock_DecodesTheSubinterruptBits(ulong code, string expected)
    {
        var host = new Host();
        // The raw memory value of symBits selects the BITS line: 0 gives BITS 1 and 2 gives BITS
        // 16, and exactly one BITS line must appear.
        host.Set(host.Access.Find("symBits"), "MemoryValue", code);
        host.Open();
        host.Accept("out.a2l", "", "JTAG_OCDS_BYPASS");

        host.Perform();

        Assert.Equal(new[] { expected }, Lines(host.Output(), "BITS"));
    }

    [Fact]
    public void InternalBypassBlock_ListsTheFreeSegments_TheEcuApplication_AndTheInitEventFirst()
    {
        var host = new Host();
        host.Open();
        host.Accept("out.a2l", "", "torneTec_INTERNAL_BYPASS");

        host.Perform();

        string output = host.Output();
        // These four lines must be adjacent and in this order, with six spaces of indent here
        // against eight in the JTAG block.
        Assert.Contains("      PROCESSOR_TYPE \"MPC57xx\"\n      EXTERNAL_TOOL_CONFIG 0x40001000\n      INTERNAL_MODULE_CONFIG 0x40001100\n      ECU_APPLICATION \".\\EngineCtrl.srec\"\n", output);
        Assert.Equal(new[] {
            "/begin FREE_MEMORY_SEGMENT FLASH CODE PARAMETER 0x00108004 0x00037FFC",
            "/begin FREE_MEMORY_SEGMENT RAM VARIABLE 0x40000000 0x00000102",
            "/begin FREE_MEMORY_SEGMENT RAM VARIABLE 0x40002104 0x0000DEFC" }, Lines(output, "/begin FREE_MEMORY_SEGMENT"));
        // init comes first with number 0, ahead of the module's Task_1ms event numbered 3.
        Assert.Equal(new[] { "/begin EVENT \"init\" 0", "/begin EVENT \"Task_1ms\" 3" }, Lines(output, "/begin EVENT"));
    }

    [Theory]
    [InlineData(1u, "MSB_LAST")]
    [InlineData(2u, "MSB_FIRST")]
    [InlineData(0u, "MSB_LAST")]
    public void BothBlocks_TakeTheByteOrderFromTheTargetSystemsFlags(uint flags, string byteOrder)
    {
        var host = new Host();
        // Flags 1 and 0 both give MSB_LAST, and only 2 gives MSB_FIRST; each of the two blocks
        // must write its own BYTE_ORDER line.
        host.Set(host.Access.Find("ts"), "Flags", flags);
        host.Open();
        host.Accept("out.a2l", "", "JTAG_OCDS_BYPASS", "torneTec_INTERNAL_BYPASS");

        host.Perform();

        Assert.Equal(new[] { "BYTE_ORDER " + byteOrder, "BYTE_ORDER " + byteOrder }, Lines(host.Output(), "BYTE_ORDER"));
    }

    [Fact]
    public void BothBlocks_WarnAndStayOut_WhenTheConfiguredModuleIsGone()
    {
        var host = new Host();
        host.Open();
        host.Accept("out.a2l", "", "JTAG_OCDS_BYPASS", "torneTec_INTERNAL_BYPASS");
        // The module name changes after Accept, so the lookup fails only when Perform runs and is
        // reported in its messages.
        host.Set(host.IFData("JTAG_OCDS_BYPASS"), "SWModule", "Gone");
        host.Set(host.IFData("torneTec_INTERNAL_BYPASS"), "SWModule", "Gone");

        string messages = host.Perform();

        Assert.Contains("generate the interface 'JTAG_OCDS_BYPASS' IF_DATA block. The configured Software Module 'Gone' was not found.", messages);
        Assert.Contains("generate the interface 'torneTec_INTERNAL_BYPASS' IF_DATA block. The configured Software Module 'Gone' was not found.", messages);
        // Neither block may be written, so no MODULE block appears in the output at all.
        Assert.DoesNotContain("/begin MODULE", host.Output());
    }

    [Theory]
    [InlineData("tagFrequencies", "PROCESSORTYPES", "")]
    [InlineData("tagProcessors", "JTAGFrequencies", "MPC57xx")]
    public void JtagBlock_ReportsAMissingTag_OfItsModule(string keptTag, string missingTag, string processor)
    {
        var host = new Host();
        host.Relate("tagJtag", "torneTec_EIF_Tag", keptTag);
        host.Open();

        // Here the missing tag is reported while Accept runs, whereas the internal bypass's
        // missing PROCESSORTYPE is reported by Perform.
        string messages = Host.Messages(() => host.Accept("out.a2l", "", "JTAG_OCDS_BYPASS"));

        Assert.Contains("The required tag: '" + missingTag + "' was not found in the Software Module 'JtagBypass'.", messages);
        // Building the settings object directly shows its fallbacks: without PROCESSORTYPES the
        // processor name is empty, without JTAGFrequencies it is MPC57xx, and JTAGClock is set in
        // both cases.
        var settings = new torneTec_EIF_JTAG_OCDS_BYPASS(host.Access, new Dictionary<string, object>(), host.IFData("JTAG_OCDS_BYPASS"), "JtagBypass", host.Tool);
        Assert.Equal(processor, settings.TargetProcessorName);
        Assert.NotNull(settings.JTAGClock);
    }

    [Fact]
    public void InternalBypassBlock_ReportsAMissingProcessorType_AndStaysOut()
    {
        var host = new Host();
        host.Relate("tagInt", "torneTec_EIF_Tag");
        host.Open();
        host.Accept("out.a2l", "", "torneTec_INTERNAL_BYPASS");

        Assert.Contains("The required tag: 'PROCESSORTYPE' was not found in the Software Module 'InternalBypass'.", host.Perform());
        Assert.DoesNotContain("/begin MODULE", host.Output());
    }

    [Fact]
    public void InternalBypassBlock_WarnsWithoutSrecExporter()
    {
        var host = new Host();
        host.Relate("app", "torneTec_EIF_Exporter_Application");
        host.Open();
        host.Accept("out.a2l", "", "torneTec_INTERNAL_BYPASS");

        Assert.Contains("No Exporter.Srec configured for export.", host.Perform());
        // The block is still written without the Srec exporter, only with an empty application
        // file name.
        Assert.Contains("ECU_APPLICATION \"\"", host.Output());
    }
}
