/*
 * Two lookups from a template image name to a drawable id: GetResource matches the full name
 * exactly for the cut drawing, while GetThumbnailResource reads only the door segment and the type
 * number. Both return 0 when nothing matches.
 */
namespace Nordator.Mobile.SmartMeasure.Droid
{
    /// <summary>
    /// Drawables of the wall-section templates by their image name (Groups.ImageName, e.g.
    /// "Vertical/Door/Vertical_01"); 0 for an unknown name.
    /// </summary>
    public static class WallSectionsResources
    {
        /// <summary>
        /// The cut drawing. The meter-level variants ("_Middle") have their own drawing, except
        /// Vertical/Window/Vertical_03, which uses the plain one.
        /// </summary>
        public static int GetResource(string imageName)
        {
            // Matching is exact and case-sensitive; a name with other casing or separators falls
            // to the default and yields 0.
            switch (imageName)
            {
                // Horizontal names are listed only without "_Middle", so a horizontal name
                // carrying that suffix returns 0.
                case "Horizontal/Door/Horizontal_01":
                    return Resource.Drawable.Horizontal_Door_Horizontal_01;
                case "Horizontal/Door/Horizontal_02":
                    return Resource.Drawable.Horizontal_Door_Horizontal_02;
                case "Horizontal/Window/Horizontal_01":
                    return Resource.Drawable.Horizontal_Window_Horizontal_01;
                case "Horizontal/Window/Horizontal_02":
                    return Resource.Drawable.Horizontal_Window_Horizontal_02;
                case "Horizontal/Window/Horizontal_03":
                    return Resource.Drawable.Horizontal_Window_Horizontal_03;
                case "Vertical/Door/Vertical_01":
                    return Resource.Drawable.Vertical_Door_Vertical_01;
                case "Vertical/Door/Vertical_02":
                    return Resource.Drawable.Vertical_Door_Vertical_02;
                case "Vertical/Window/Vertical_01":
                    return Resource.Drawable.Vertical_Window_Vertical_01;
                case "Vertical/Window/Vertical_02":
                    return Resource.Drawable.Vertical_Window_Vertical_02;
                case "Vertical/Window/Vertical_03":
                case "Vertical/Window/Vertical_03_Middle":
                    return Resource.Drawable.Vertical_Window_Vertical_03;
                // The other vertical "_Middle" names map to separate drawables ending in "_1".
                case "Vertical/Door/Vertical_01_Middle":
                    return Resource.Drawable.Vertical_Door_Vertical_01_1;
                case "Vertical/Door/Vertical_02_Middle":
                    return Resource.Drawable.Vertical_Door_Vertical_02_1;
                case "Vertical/Window/Vertical_01_Middle":
                    return Resource.Drawable.Vertical_Window_Vertical_01_1;
                case "Vertical/Window/Vertical_02_Middle":
                    return Resource.Drawable.Vertical_Window_Vertical_02_1;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// The thumbnail of a section type, by the type's image name (either orientation, with or
        /// without meter level).
        /// </summary>
        public static int GetThumbnailResource(string imageName)
        {
            // Only the "/Door/" segment decides the kind; any other name, including an
            // unrecognised one, is treated as a window.
            var isDoor = imageName.Contains("/Door/");
            // The first match wins in the order _01, _02, _03:
            // "Vertical/Window/Vertical_03_Middle" gives 3, "Horizontal/Door/Horizontal_02" gives
            // 2, and a name with none of them gives 0.
            var number = imageName.Contains("_01") ? 1 : imageName.Contains("_02") ? 2 : imageName.Contains("_03") ? 3 : 0;
            if (isDoor)
            {
                switch (number)
                {
                    case 1:
                        return Resource.Drawable.Thumbnails_Door_Door01;
                    case 2:
                        return Resource.Drawable.Thumbnails_Door_Door02;
                }
            }
            else
            {
                switch (number)
                {
                    case 1:
                        return Resource.Drawable.Thumbnails_Window_Win01;
                    case 2:
                        return Resource.Drawable.Thumbnails_Window_Win02;
                    case 3:
                        return Resource.Drawable.Thumbnails_Window_Win03;
                }
            }
            // Reached for number 0 or for a door numbered 3, since doors have thumbnails only for
            // types 1 and 2.
            return 0;
        }
    }
}
