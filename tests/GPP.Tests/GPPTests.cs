/*
 * Runs GPP.GPP under xUnit by calling its events in the host's order and comparing the NC blocks
 * it writes, captured in a StringWriter, with exact expected text. Init builds a small technology
 * table in a fresh temporary folder, sets the post options and points BlockMaker's writer at the
 * capture. InCut adds a part, a tool change and a cut, then clears the capture so each test sees
 * only the blocks its own calls produce. Blocks splits the capture into lines, and the expected
 * block numbers step by 5.
 */
using System;
using System.IO;
using GPP.NET.Interface;
using GPP.NET.Interface.EventArgs;
using Xunit;

// Drives GPP.GPP as the host does, reading the blocks from BlockMaker's writer
public class GPPTests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so each test starts with an empty capture; a test
    /// that calls Init twice shares this one.
    /// </summary>
    readonly StringWriter output = new StringWriter();

    // Init with a small technology table in a temporary folder (none when table is false)
    GPP.GPP Init(Program.PipeShape shape = Program.PipeShape.RECTANGULAR, bool table = true)
    {
        var args = new InitArgs();
        // A random folder name gives each Init its own table; when table is false nothing is
        // created there, so the lookup finds no file.
        args.Program.Options.TechPath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        if (table)
        {
            Directory.CreateDirectory(Path.Combine(args.Program.Options.TechPath, "Steel"));
            // The folder and file name follow the Material, Thickness and Units options below. The
            // rows' last column is the sub-number the tests expect as the beam condition:
            // StartMode 2 picks the row beginning with 2 and gives condition=103.
            File.WriteAllLines(Path.Combine(args.Program.Options.TechPath, "Steel", "1 mm.cut"), new[]
            {
                "' mode width frequency power gas pressure lead feed sub-number", "",
                "0 0.2 5000 2000 1 12 1 3000 101", "1 0.2 5000 2500 1 12 1 4500 102",
                "2 0.2 2000 1000 1 12 1 1500 103", "3 0.2 2000 1000 1 12 1 1500 104"
            });
        }
        args.Program.PipeShape = shape;
        args.Program.PartCount = 2;
        args.Program.ProductLength = 100;
        args.Program.RawLength = 200;
        args.PostOptions["Material"] = "Steel";
        args.PostOptions["Thickness"] = "1";
        args.PostOptions["Units"] = "mm";
        // StartWritesTheHeader expects Param1 as height=40 and Param2 as width=30, and for a round
        // tube diameter=25, twice Param3.
        args.PostOptions["Param1"] = "40";
        args.PostOptions["Param2"] = "30";
        args.PostOptions["Param3"] = "12.5";
        args.PostOptions["ProgNo"] = "7";
        var post = new GPP.GPP();
        // Set before Init so that every block, including any written during Init, lands in the
        // capture.
        post.BlockMaker.Writer = output;
        post.Init(args);
        return post;
    }

    // Init, then a part and a cut as the host starts them; ToolChange's mode 0 then StartCut's; the blocks after these start at N15
    GPP.GPP InCut(int startMode = 0, Program.PipeShape shape = Program.PipeShape.RECTANGULAR)
    {
        var post = Init(shape);
        post.StartPart(new StartPartArgs { Index = 0, Length = 100, Spacing = -1 });
        post.ToolChange(new ToolChangeArgs { CutMode = 0 });
        post.StartCut(new StartCutArgs { StartMode = startMode });
        // Only the captured text is dropped, not the line counter, which is why the next block is
        // N15 rather than N5.
        output.GetStringBuilder().Clear();
        return post;
    }

    string[] Blocks()
    {
        // RemoveEmptyEntries drops the empty piece after the final newline.
        return output.ToString().Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries);
    }

    static AddPslArgs Line(double startC, double endC)
    {
        // Every line runs from (1,2) to (3,4); only the C angles vary, and they are expected back
        // as a=.
        return new AddPslArgs { Spt = { XYZ = { X = 1, Y = 2 }, ABC = { C = startC } }, Ept = { XYZ = { X = 3, Y = 4 }, ABC = { C = endC } } };
    }

    [Fact]
    public void TechnologyRowPickedByStartModeGivesTheCondition()
    {
        var post = InCut(2);
        post.AddPsl(Line(0, 0));
        // Index 1 is the beam_on that follows the opening move.
        Assert.Equal("N20 beam_on condition=103", Blocks()[1]);
    }

    [Fact]
    public void MissingTechnologyTableThrowsMessage10000()
    {
        // The missing table must surface as InvalidOperationException with exactly this message
        // text.
        var error = Assert.Throws<InvalidOperationException>(() => Init(table: false));
        Assert.Equal("Failed to load technology file", error.Message);
    }

    [Theory]
    [InlineData(Program.PipeShape.ROUND, "diameter=25", "shape=CIRCULAR section=ROUND")]
    [InlineData(Program.PipeShape.RECTANGULAR, "diameter=0", "shape=RECTANGULAR section=RECTANGULAR")]
    [InlineData(Program.PipeShape.SPECIAL, "diameter=0", "shape=SPECIAL section=SPECIAL")]
    public void StartWritesTheHeader(Program.PipeShape shape, string diameter, string section)
    {
        var post = Init(shape);
        post.Start(new StartArgs());
        post.Quotes(new QuotesArgs { QuotedCommand = "M30" });
        Assert.Equal(new[]
        {
            "N5 start material=Steel thickness=1 " + diameter + " xlen=100 width=30 height=40 part_count=2 progNum=7 " + section,
            "N10 quotes text=M30"
        }, Blocks());
    }

    [Fact]
    public void PartsAreNumberedFromOne()
    {
        var post = Init();
        post.StartPart(new StartPartArgs { Index = 0, Length = 100, Spacing = 5 });
        post.EndPart(new EndPartArgs { Index = 0 });
        // Index 0 is expected as index=1, and Spacing 5 still gives partgap=0.
        Assert.Equal(new[] { "N5 start_part index=1 partlen=100 partgap=0", "N10 end_part index=1" }, Blocks());
    }

    [Fact]
    public void CutsAreCountedAndEndWithBeamOff()
    {
        var post = Init();
        post.StartCut(new StartCutArgs());
        post.EndCut(new EndCutArgs());
        post.StartCut(new StartCutArgs());
        post.EndCut(new EndCutArgs());
        post.End(new EndArgs());
        // Each EndCut is expected to write beam_off before end_cut, cut indexes count 1, 2, and
        // End writes one more beam_off before end.
        Assert.Equal(new[]
        {
            "N5 start_cut index=1", "N10 beam_off beamoff=OFFMOVE", "N15 end_cut index=1",
            "N20 start_cut index=2", "N25 beam_off beamoff=OFFMOVE", "N30 end_cut index=2",
            "N35 beam_off beamoff=OFFMOVE", "N40 end"
        }, Blocks());
    }

    [Fact]
    public void FirstLineOfACutMovesAndTurnsTheBeamOn()
    {
        var post = InCut(1);
        post.AddPsl(Line(0, 0));
        post.AddPsl(Line(0, 0));
        // Only the first line of a cut expects a move to its start and beam_on; the second expects
        // beam_cow instead, with the same mode 1 condition, 102.
        Assert.Equal(new[]
        {
            "N15 move x=1 y=2 a=0", "N20 beam_on condition=102", "N25 cut_line x=3 y=4 a=0",
            "N30 beam_cow condition=102", "N35 cut_line x=3 y=4 a=0"
        }, Blocks());
    }

    [Theory]
    [InlineData(RotationDirection.CW, 1, "CW")]
    [InlineData(RotationDirection.CCW, -1, "CW")]
    [InlineData(RotationDirection.CCW, 1, "CCW")]
    public void ArcDirectionAndCentre(RotationDirection rotation, double k, string interp)
    {
        var post = InCut();
        post.AddPsa(new AddPsaArgs
        {
            Spt = { XYZ = { X = 10, Y = 20 } }, Ept = { XYZ = { X = 14, Y = 24 } },
            Cpt = { X = 14, Y = 19.5 }, Rotation = rotation, Normal = { K = k }
        });
        Assert.Equal(new[]
        {
            "N15 move x=10 y=20 a=0", "N20 beam_on condition=101",
            "N25 cut_arc interp=" + interp + " x=14 y=24 i=4 j=-0.5"
        }, Blocks());
    }

    [Fact]
    public void CornersOnlyOnARectangularTube()
    {
        var post = InCut();
        post.AddPsl(Line(90, 135));
        post.AddPsl(Line(135, 180));
        // On the rectangular tube only the 90 to 135 line is wrapped, with corner_start before its
        // move and corner_end after its cut_line; the 135 to 180 line is not.
        Assert.Equal(new[]
        {
            "N15 corner_start", "N20 move x=1 y=2 a=90", "N25 beam_on condition=101", "N30 cut_line x=3 y=4 a=135",
            "N35 corner_end", "N40 beam_cow condition=101", "N45 cut_line x=3 y=4 a=180"
        }, Blocks());
        // InCut clears the capture, so the check below sees only the round tube's blocks.
        post = InCut(0, Program.PipeShape.ROUND);
        post.AddPsl(Line(90, 135));
        post.AddPsl(Line(135, 180));
        Assert.DoesNotContain(Blocks(), block => block.Contains("corner"));
    }

    [Fact]
    public void CutConditionByMode()
    {
        var post = new GPP.GPP();
        // Called on a GPP that was never initialised: modes 0 to 3 give 21, 23, 25 and 27, and
        // mode 4 gives 21 again.
        Assert.Equal(new[] { 21, 23, 25, 27, 21 }, new[] { post.GetCutCond(0), post.GetCutCond(1), post.GetCutCond(2), post.GetCutCond(3), post.GetCutCond(4) });
    }
}
