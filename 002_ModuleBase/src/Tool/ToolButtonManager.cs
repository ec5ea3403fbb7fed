/*
 * Creates one ToolButton for each ToolButtonType value and applies flag masks to the buttons'
 * visibility and enabled state.
 */
using Module.Base.Model;
using Resource.Utilities;
using System;
using System.Collections.Generic;

namespace Module.Base.Tool
{
    using System;
    using System.Collections.Generic;

    public class ToolButtonManager
    {
        public static List<ToolButton> GetAllButtons()
        {
            List<ToolButton> buttons = new List<ToolButton>();
            // Enum.GetValues returns the values sorted by numeric value, and each button's Index
            // is its position in that order.
            Array arrays = Enum.GetValues(typeof(ToolButtonType));
            int index = 0;
            foreach (var item in arrays)
            {
                var temp = new ToolButton((ToolButtonType)Enum.Parse(typeof(ToolButtonType),item.ToString()),index++);
                buttons.Add(temp);
            }
            return buttons;
        }

        public static void SetButtonVisibile(List<ToolButton> buttons, ToolButtonType buttonType)
        {
            foreach (var buttton in buttons)
            {
                // ToolButtonType is tested as a flag set: with a mask of Refresh | Delete, only
                // those two buttons are shown and the rest are hidden. A button whose type value
                // is zero would pass HasFlag for any mask.
                buttton.IsShowToolButton = buttonType.HasFlag(buttton.ButtonType);
            }
        }
        public static void SetButtonEnabled(List<ToolButton> buttons, ToolButtonType buttonType)
        {
            foreach (var buttton in buttons)
            {
                // Applies the same flag test as SetButtonVisibile, this time to IsEnabled.
                buttton.IsEnabled = buttonType.HasFlag(buttton.ButtonType);
            }
        }
    }
}
