/*
 * Database list item for a position document, with no fields of its own.
 */
using Nordator.Mobile.Components.Database;

namespace Nordator.Mobile.SmartMeasure.Data
{
    public class PositionDocument : DatabaseObjectListItem
    {

        public PositionDocument()
        {
            
        }
    }
}
