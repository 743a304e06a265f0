

/*
 * Holds one set of cutting parameters, filled by position from a split row of text whose fields
 * are parsed into numbers.
 */
namespace GPP
{
    public class MyCuttingTech
    {
        public double test;
        public int TechIndex;

        public int TechMode;

        public double TechWidth;

        public double TechFrequency;

        public double TechPower;

        public int TechGas;

        public double TechPressure;

        public double TechLead;

        public double TechFeed;

        public int TechSubNumber;

        /// <summary>
        /// Needs at least nine entries, read by fixed position from mode at index 0 to sub number
        /// at index 8. Parsing uses the current culture and throws on text that does not parse, so
        /// one bad field fails the whole object.
        /// </summary>
        public MyCuttingTech(string[] values)
        {
            TechIndex++;
            TechMode = int.Parse(values[0]);
            TechWidth = double.Parse(values[1]);
            TechFrequency = double.Parse(values[2]);
            TechPower = double.Parse(values[3]);
            TechGas = int.Parse(values[4]);
            TechPressure = double.Parse(values[5]);
            TechLead = double.Parse(values[6]);
            TechFeed = double.Parse(values[7]);
            TechSubNumber = int.Parse(values[8]);
        }

    }
}
