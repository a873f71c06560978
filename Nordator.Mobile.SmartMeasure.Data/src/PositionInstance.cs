/*
 * Pairs a Position with an Instance. The parameterless constructor leaves both null, to be
 * assigned later.
 */
namespace Nordator.Mobile.SmartMeasure.Data
{
    public class PositionInstance
    {

        public PositionInstance()
        {
        }

        public PositionInstance(Position pos, Instance inst)
        {
            this.Position = pos;
            this.Instance = inst;
        }

        public Position Position { get; set; }

        public Instance Instance { get; set; }

    }
}
