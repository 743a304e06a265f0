// Stand-in for the CAM system's GPP.NET interface (assembly GPP.NET.Interface), which can't be had here:
// only what GPP.cs calls, and the little a host needs to drive it.
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Globalization;
using System.IO;
using GPP.NET.Interface.EventArgs;

namespace GPP.NET.Interface
{
    [Flags]
    public enum ArcType
    {
        None = 0, Radius = 1, IJ = 2, Angle = 4, ChordHeight = 8
    }

    public enum PatternType
    {
        None
    }

    public enum RotaryType
    {
        None
    }

    public enum RotationDirection
    {
        CW, CCW
    }

    public class Program
    {
        public enum PipeShape
        {
            ROUND, RECTANGULAR, SPECIAL
        }
    }

    public class ProgramOptions
    {
        public string TechPath;
    }

    // The program being post processed, as InitArgs hands it on
    public class ProgramInfo
    {
        public ProgramOptions Options = new ProgramOptions();
        public int PartCount;
        public double ProductLength;
        public double RawLength;
        public Program.PipeShape PipeShape;
    }

    public class XYZ
    {
        public double X;
        public double Y;
    }

    public class ABC
    {
        public double C;
    }

    public class Point
    {
        public XYZ XYZ = new XYZ();
        public ABC ABC = new ABC();
    }

    public class Vector
    {
        public double K;
    }

    public interface IMessageStore
    {
        string Get(int id, string text);
    }

    // Messages by id
    public class MessageStore : Dictionary<int, string>, IMessageStore
    {
        public string Get(int id, string text)
        {
            return TryGetValue(id, out string message) ? message : text;
        }
    }

    // Makes the numbered NC blocks
    public class BlockMaker
    {
        public enum Words
        {
            CIRCULAR, RECTANGULAR, SPECIAL, OFFMOVE, CW, CCW
        }

        // The values set since the previous block, in the order set
        public dynamic Values = new ExpandoObject();
        public int LineNumber;
        public int LineNumberIncrement;
        public TextWriter Writer = Console.Out;

        // Writes "N<LineNumber> <name> key=value..." and starts the next block
        public void MakeBlock(string name)
        {
            string block = "N" + LineNumber + " " + name;
            foreach (var value in (IDictionary<string, object>)Values)
            {
                block += " " + value.Key + "=" + Convert.ToString(value.Value, CultureInfo.InvariantCulture);
            }
            Writer.WriteLine(block);
            Values = new ExpandoObject();
            LineNumber += LineNumberIncrement;
        }
    }

    // The post processor the host loads and whose events it calls
    public abstract class GenericPostProcessor
    {
        public const double UndefinedNumber = -1;
        public BlockMaker BlockMaker = new BlockMaker();
        public ArcType SupportedArcTypes;
        public PatternType SupportedPatterns;
        public RotaryType SupportedRotaryMoves;

        // Reads "<name>.txt" beside the post processor's assembly, one "<id> <text>" a line
        public IMessageStore ReadMessages(string name)
        {
            var messages = new MessageStore();
            string path = Path.Combine(Path.GetDirectoryName(GetType().Assembly.Location), name + ".txt");
            foreach (var line in File.ReadAllLines(path))
            {
                string[] parts = line.Split(' ', 2);
                messages[int.Parse(parts[0])] = parts[1];
            }
            return messages;
        }

        public virtual void Init(InitArgs args)
        {
        }

        public virtual void Start(StartArgs args)
        {
        }

        public virtual void StartPart(StartPartArgs args)
        {
        }

        public virtual void EndPart(EndPartArgs args)
        {
        }

        public virtual void ToolChange(ToolChangeArgs args)
        {
        }

        public virtual void StartCut(StartCutArgs args)
        {
        }

        public virtual void EndCut(EndCutArgs args)
        {
        }

        public virtual void AddPsl(AddPslArgs args)
        {
        }

        public virtual void AddPsa(AddPsaArgs args)
        {
        }

        public virtual void Quotes(QuotesArgs args)
        {
        }

        public virtual void End(EndArgs args)
        {
        }
    }
}

namespace GPP.NET.Interface.EventArgs
{
    public class InitArgs
    {
        public ProgramInfo Program = new ProgramInfo();
        // The options the user set for this post, as text
        public Dictionary<string, string> PostOptions = new Dictionary<string, string>();

        public T GetPostOption<T>(string name)
        {
            return (T)Convert.ChangeType(PostOptions[name], typeof(T), CultureInfo.InvariantCulture);
        }
    }

    public class StartArgs
    {
    }

    public class StartPartArgs
    {
        public int Index;
        public double Length;
        public double Spacing;
    }

    public class EndPartArgs
    {
        public int Index;
    }

    public class ToolChangeArgs
    {
        public int CutMode;
    }

    public class StartCutArgs
    {
        public int StartMode;
        public double LeadInDistance;
    }

    public class EndCutArgs
    {
    }

    public class AddPslArgs
    {
        public Point Spt = new Point();
        public Point Ept = new Point();
    }

    public class AddPsaArgs
    {
        public Point Spt = new Point();
        public Point Ept = new Point();
        public XYZ Cpt = new XYZ();
        public RotationDirection Rotation;
        public Vector Normal = new Vector();
    }

    public class QuotesArgs
    {
        public string QuotedCommand;
    }

    public class EndArgs
    {
    }
}
