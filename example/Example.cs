// Example host: does the CAM system's part, creating GPP.GPP and calling its events in the host's order
// for a sample program of two parts, the blocks going to standard output.
// Usage: dotnet run --project example -- <TechPath> [ROUND|RECTANGULAR|SPECIAL]
using System;
using GPP.NET.Interface;
using GPP.NET.Interface.EventArgs;

var post = new GPP.GPP();
var init = new InitArgs();
// The technology folder is the first argument; with no arguments, args[0] throws before anything
// is written.
init.Program.Options.TechPath = args[0];
// Without a second argument the tube is rectangular. Enum.Parse is case-sensitive and throws on
// any other name.
init.Program.PipeShape = Enum.Parse<GPP.NET.Interface.Program.PipeShape>(args.Length > 1 ? args[1] : "RECTANGULAR");
init.Program.PartCount = 2;
init.Program.ProductLength = 100;
init.Program.RawLength = 200;
init.PostOptions["Material"] = "Steel";
init.PostOptions["Thickness"] = "1";
init.PostOptions["Units"] = "mm";
init.PostOptions["Param1"] = "40";
init.PostOptions["Param2"] = "30";
init.PostOptions["Param3"] = "12.5";
init.PostOptions["ProgNo"] = "1";
post.Init(init);
post.Start(new StartArgs());

for (int part = 0; part < 2; part++)
{
    post.StartPart(new StartPartArgs { Index = part, Length = 100, Spacing = 0 });
    // Both modes follow the part index, so part 0 runs in mode 0 and part 1 in mode 1, and each
    // picks its own technology row.
    post.ToolChange(new ToolChangeArgs { CutMode = part });
    post.StartCut(new StartCutArgs { StartMode = part, LeadInDistance = 1 });
    // A line from a flat face into a corner, then an arc out onto the next face
    post.AddPsl(new AddPslArgs { Spt = { XYZ = { X = 50, Y = 0 }, ABC = { C = 0 } }, Ept = { XYZ = { X = 50, Y = 15 }, ABC = { C = 45 } } });
    post.AddPsa(new AddPsaArgs
    {
        Spt = { XYZ = { X = 50, Y = 15 }, ABC = { C = 45 } },
        Ept = { XYZ = { X = 50, Y = 25 }, ABC = { C = 90 } },
        Cpt = { X = 45, Y = 20 },
        Rotation = RotationDirection.CW,
        Normal = { K = 1 }
    });
    post.EndCut(new EndCutArgs());
    post.EndPart(new EndPartArgs { Index = part });
}

// M30 reaches the output only as quoted text, after both parts and before End.
post.Quotes(new QuotesArgs { QuotedCommand = "M30" });
post.End(new EndArgs());
