using System;
using System.Collections.Generic;
using GPP.NET.Interface;
using GPP.NET.Interface.EventArgs;

namespace GPP
{
   // Override GenericPostProcessor to create a custom post processor
   public class GPP : GenericPostProcessor
   {
        // Declare all of your variables for use later
        public bool NewCut = true;
        double CutIndex = 0;
        int PartCount = 0;
        double length = 0;
        double PipeY = 0;
        double PipeZ = 0;
        double PipeRad = 0;
        public Program.PipeShape pipeShape;
        double RawLen = 0;
        string PipeMaterial = "";
        double PipeThickness = 0;
        double PipeDiameter = 0;
        double PartLength = 0;
        double StartBorder;   // Start position from which the part's piercing begins
        bool FirstCut = true;
        bool LeadIn = false;
        int progNumber = 0;

        List<MyCuttingTech> Technology;
        IMessageStore Messages;
        double CutSub;
        public enum CutType
        {
            STANDARD, FAST, SCANON,
            SCANOFF, FINE, ETCH,
            FILM, SPLINE, NotSet
        }

        CutType cutType = CutType.NotSet;


        /// <summary>
        /// Emits corner_start only when a segment goes from a flat-face angle to a corner angle,
        /// and corner_end only for the reverse. A segment that starts and ends on the same side
        /// emits nothing.
        /// </summary>
        public void DealWithCorners(double StartAngle, double EndAngle)
        {
            bool Before_Corners = InCorner(StartAngle);
            bool After_Corners = InCorner(EndAngle);

            if (!Before_Corners & After_Corners)  // Coming into a corner
            {
                BlockMaker.MakeBlock("corner_start");
            }
            else if (Before_Corners && !After_Corners) // Going out of a corner
            {
                BlockMaker.MakeBlock("corner_end");
            }
        }


        public bool InCorner(double CAngle)
        {
            // Only rectangular pipe has corners; round and other shapes never emit corner blocks.
            if (pipeShape != Program.PipeShape.RECTANGULAR)
            {
                return false;
            }

            // Any C angle that is not a whole multiple of 90 counts as a corner, so 90 and -180
            // are flat faces while 45 and -135 are in a corner.
            if (Math.Abs(CAngle) % 90.0 > 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Modes 0 to 3 map to 21, 23, 25 and 27. Any other mode falls back to 21.
        /// </summary>
        public int GetCutCond(int CutMode)
        {
            if (CutMode == 0) // Standard Mode
            {
                return 21;
            }
            else if (CutMode == 1) // Hi-Speed Mode
            {
                return 23;
            }
            else if (CutMode == 2) // Scan-On 
            {
                return 25;
            }
            else if (CutMode == 3) // Scan-Off
            {
                return 27;
            }

            return 21;  // Defaults to 'STANDARD' MODE
        }

        // Load the technology file (sub numbers and descriptions)
        private void LoadTechnology(InitArgs args)
      {
         // Any read or parse failure is rethrown with a message from Messages, so Messages must be
         // loaded before this runs, as Init does.
         try
         {
            // e.g. "C:\Program Files\Zaltadex\Technology"
            string DataPath = args.Program.Options.TechPath;
            // e.g. "Steel"
            string DataType = args.GetPostOption<string>("Material");
            // e.g. "1mm"
            string DataThickness = args.GetPostOption<string>("Thickness");
            // e.g. "mm"
            string DataUnit = args.GetPostOption<string>("Units");
            
            // e.g. "C:\Program Files\Zaltadex\Technology\Steel\1mm mm.cut"
            string DataFileName = System.IO.Path.Combine(DataPath, DataType, DataThickness + " " + DataUnit + ".cut");

            string DataFilePIE = System.IO.Path.Combine(DataPath, DataType, DataThickness + " " + DataUnit + ".pie");
            string DataFileWEL = System.IO.Path.Combine(DataPath, DataType, DataThickness + " " + DataUnit + ".wel");

            // Create the classes for the tech file
            Technology = new List<MyCuttingTech>();

            foreach (var line in System.IO.File.ReadAllLines(DataFileName))
            {
               // Lines starting with an apostrophe are comments. Fields are split on single
               // spaces, so doubled spaces produce empty fields.
               if (!string.IsNullOrEmpty(line) && !line.StartsWith("'"))
               {
                  Technology.Add(new MyCuttingTech(line.Split(' ')));
               }
            }
         }
         catch (Exception ex)
         {
            // Failed to load technology file
            throw new InvalidOperationException(Messages.Get(10000, "*Failed to load technology file"), ex);
         }
      }

      // Init event occurs before post processing begins
      public override void Init(InitArgs args)
      {
         // Read a messages file for this post processor
         Messages = ReadMessages("MyMessages");
         // Create a new tech list or load tech table
         LoadTechnology(args);
  

            // Get any material or machine options set by user
            PartCount = args.Program.PartCount;
            // Param1 is the height (Z) and Param2 the width (Y), matching height and width in
            // Start.
            PipeZ = args.GetPostOption<double>("Param1");
            PipeY = args.GetPostOption<double>("Param2");
            length = args.Program.ProductLength;

            pipeShape = args.Program.PipeShape;
            // Only round pipe reads a radius. For other shapes the diameter is 0, and for round
            // the output is twice Param3, e.g. 25 gives 50.
            PipeRad = pipeShape == Program.PipeShape.ROUND ? args.GetPostOption<double>("Param3") : 0;
            PipeDiameter = PipeRad * 2;
            progNumber = args.GetPostOption<int>("ProgNo");
            PipeMaterial = args.GetPostOption<string>("Material");
            StartBorder = UndefinedNumber;  // We can calculate this in part start if needed
            PipeThickness = args.GetPostOption<double>("Thickness");
            RawLen = args.Program.RawLength;


            // Line numbers run 5, 10, 15, and so on.
            BlockMaker.LineNumber = 5;
            BlockMaker.LineNumberIncrement = 5;
            SupportedArcTypes = ArcType.Radius | ArcType.IJ | ArcType.Angle | ArcType.ChordHeight;
            SupportedPatterns = PatternType.None;
            SupportedRotaryMoves = RotaryType.None;
        }

        // Start is called when the program starts
        public override void Start(StartArgs args)
      { 
            BlockMaker.Values.material = PipeMaterial;
            BlockMaker.Values.thickness = PipeThickness;
            BlockMaker.Values.diameter = PipeDiameter;

            BlockMaker.Values.xlen = length;
            BlockMaker.Values.width = PipeY;
            BlockMaker.Values.height = PipeZ;
            BlockMaker.Values.part_count = PartCount;
            BlockMaker.Values.progNum = progNumber;

            if (pipeShape == Program.PipeShape.ROUND)
            {
                BlockMaker.Values.shape = BlockMaker.Words.CIRCULAR;
            }
            else if (pipeShape == Program.PipeShape.RECTANGULAR)
            {
                BlockMaker.Values.shape = BlockMaker.Words.RECTANGULAR;
            }
            else
            {
                BlockMaker.Values.shape = BlockMaker.Words.SPECIAL;
            }

            BlockMaker.Values.section = Enum.GetName(typeof(Program.PipeShape), pipeShape).ToUpper();
                     
            // Only make this block once at program beginning
            BlockMaker.MakeBlock("start");

        }

        // StartPart is called for each part in the program 
        public override void StartPart(StartPartArgs args)
      {
            PartLength = args.Length;

            // Only the first part finds StartBorder undefined. The value set here then stays for
            // every later part, and the final assignment leaves it at 0.
            if (StartBorder == UndefinedNumber)
            {
                StartBorder = args.Spacing; // set the spacing for now, if spacing is -1/undefined, it's using predefined parts.
                StartBorder = 0; // Confirmed this needed to be so
            }

            // The index is output one-based, so an Index of 0 appears as 1.
            BlockMaker.Values.index = args.Index + 1;
            BlockMaker.Values.partlen = PartLength;
            BlockMaker.Values.partgap = StartBorder;
         

            BlockMaker.MakeBlock("start_part");
        }

        // EndPart post processes the end of each part in the program
        public override void EndPart(EndPartArgs args)
        {
       

            BlockMaker.Values.index = args.Index + 1;
        

            BlockMaker.MakeBlock("end_part");
        }

        // ToolChange processes the report tool change header in the program
        public override void ToolChange(ToolChangeArgs args)
      {
         // Technology is indexed by position among the non-blank, non-comment lines of the .cut
         // file. A mode beyond that count throws.
         CutSub = Technology[args.CutMode].TechSubNumber;
      }

        // StartCut processes a report cut header in the program
        public override void StartCut(StartCutArgs args)
        {
            CutSub = Technology[args.StartMode].TechSubNumber;
            // CutIndex counts cuts across the whole program and is never reset per part, so the
            // first cut is 1.
            CutIndex = CutIndex + 1;

            BlockMaker.Values.index = CutIndex;

                BlockMaker.MakeBlock("start_cut");

           // StartCut is called before the segments, which relies on this so that the next line or
           // arc is treated as the first of the cut.
           NewCut = true;

           if (args.LeadInDistance > 0)
            {
                LeadIn = true;
            }
        }

        // EndCut process the end of a cut in the program
        public override void EndCut(EndCutArgs args)
      {
         // MakeBlock executes the code a block always with the current set of values set in BlockMaker.Values
         BlockMaker.Values.beamoff = BlockMaker.Words.OFFMOVE;
         // beam_off comes before end_cut. End repeats the same beam_off before the end block.
         BlockMaker.MakeBlock("beam_off");
          BlockMaker.Values.index = CutIndex;
          BlockMaker.MakeBlock("end_cut");
      }

        // AddPsl adds a linear line to the post processor
        public override void AddPsl(AddPslArgs args)
        {
            DealWithCorners(args.Spt.ABC.C, args.Ept.ABC.C);
            // The first segment of a cut moves to its start point and turns the beam on with the
            // current condition. Later segments emit beam_cow instead.
            if (NewCut)
            {
                // X is shifted by StartBorder. Y and A are taken as given.
                BlockMaker.Values.x = args.Spt.XYZ.X + StartBorder;
                BlockMaker.Values.y = args.Spt.XYZ.Y; // Using the original x y coordinate
                BlockMaker.Values.a = args.Spt.ABC.C; // Using the original ABC coordinate 
                BlockMaker.MakeBlock("move");

                BlockMaker.Values.condition = CutSub;
                BlockMaker.MakeBlock("beam_on");
            }
            else
            {
                BlockMaker.Values.condition = CutSub;
                BlockMaker.MakeBlock("beam_cow");
            }

            BlockMaker.Values.x = args.Ept.XYZ.X + StartBorder;
            BlockMaker.Values.y = args.Ept.XYZ.Y;
            BlockMaker.Values.a = args.Ept.ABC.C;

            BlockMaker.MakeBlock("cut_line");

            LeadIn = false;
            NewCut = false;
      }

        // AddPsa add a circular line to the post processor
        public override void AddPsa(AddPsaArgs args)
        {
            DealWithCorners(args.Spt.ABC.C, args.Ept.ABC.C);
            if (NewCut)
            {
                BlockMaker.Values.x = args.Spt.XYZ.X + StartBorder;
                BlockMaker.Values.y = args.Spt.XYZ.Y;
                BlockMaker.Values.a = args.Spt.ABC.C;
                BlockMaker.MakeBlock("move");

                BlockMaker.Values.condition = CutSub;
                BlockMaker.MakeBlock("beam_on");
            }
            else
            {
               
                BlockMaker.Values.condition = CutSub;
                BlockMaker.MakeBlock("beam_cow");
            }

            // The output direction depends on both the rotation and the sign of the arc normal's
            // K. A normal of -1 reverses the sense, and any K other than exactly 1 or -1 falls
            // through to CCW.
            if ((args.Rotation == RotationDirection.CW && args.Normal.K == 1) || (args.Rotation == RotationDirection.CCW && args.Normal.K == -1))
            {
                BlockMaker.Values.interp = BlockMaker.Words.CW;
            }
            else
            {
                BlockMaker.Values.interp = BlockMaker.Words.CCW;
            }

            BlockMaker.Values.x = args.Ept.XYZ.X + StartBorder;
            BlockMaker.Values.y = args.Ept.XYZ.Y;
            BlockMaker.Values.i = args.Cpt.X - args.Spt.XYZ.X;
            BlockMaker.Values.j = args.Cpt.Y - args.Spt.XYZ.Y;

            BlockMaker.MakeBlock("cut_arc");

            LeadIn = false;
            NewCut = false;
        }

        // Quotes adds a quoted command to the post processors output
        public override void Quotes(QuotesArgs args)
      {
         BlockMaker.Values.text = args.QuotedCommand;
         BlockMaker.MakeBlock("quotes");
      }

        // End is called at the end of every program
        public override void End(EndArgs args)
        {
        // Indicate that the program has ended
            BlockMaker.Values.beamoff = BlockMaker.Words.OFFMOVE;
            BlockMaker.MakeBlock("beam_off");
            BlockMaker.MakeBlock("end");
        }
    }
}
