/*
 * Defines numbered roles for user-interface elements, from title bars and menus to controls such
 * as sliders and clocks. They form an enum nested inside an otherwise empty class, so code refers
 * to them as GUIEnumerations.RoleName.
 */
using System.Collections.Generic;

namespace BelveNex.SMC.GUI.Utilities
{
    public class GUIEnumerations
    {
        /// <summary>
        /// Members carry explicit values that run from 1 to 0x3D with no gaps, so any integer in
        /// that range casts to a named role. No member has value 0, so default(RoleName) and an
        /// uninitialised field match no role.
        /// </summary>
        public enum RoleName
        {
            TitleBar = 0x00000001,
            MenuBar = 0x00000002,
            ScrollBar = 0x00000003,
            SpecialMousePointer = 0x00000004,
            SystemSound = 0x00000005,
            SystemMousePointer = 0x00000006,
            SystemCaret = 0x00000007,
            /// <summary>
            /// Enum.ToString returns this name and the one at menu in lowercase, and Enum.Parse is
            /// case-sensitive by default, so text such as Alert does not parse unless ignoreCase is
            /// passed.
            /// </summary>
            alert = 0x00000008,
            WindowFrame = 0x00000009,
            ClientArea = 0x0000000A,
            menu = 0x0000000B,
            MenuItem = 0x0000000C,
            ToolTip = 0x0000000D,
            MainWindow = 0x0000000E,
            DocumentWindow = 0x0000000F,
            Pane = 0x00000010,
            DataGraphicalImage = 0x00000011,
            DialogBox = 0x00000012,
            WindowBorder = 0x00000013,
            GroupObject = 0x00000014,
            Divider = 0x00000015,
            Toolbar = 0x00000016,
            StatusBar = 0x00000017,
            Table = 0x00000018,
            ColumnHeader = 0x00000019,
            RowHeader = 0x0000001A,
            ColumnOfCells = 0x0000001B,
            Row = 0x0000001C,
            CellWithinATable = 0x0000001D,
            Link = 0x0000001E,
            HelpBalloon = 0x0000001F,
            GraphicObject = 0x00000020,
            List = 0x00000021,
            ListItem = 0x00000022,
            TreeStructure = 0x00000023,
            OutlineItem = 0x00000024,
            PageTab = 0x00000025,
            PropertySheet = 0x00000026,
            Indicator = 0x00000027,
            Picture = 0x00000028,
            ReadOnlyText = 0x00000029,
            SelectableText = 0x0000002A,
            PushButton = 0x0000002B,
            CheckBox = 0x0000002C,
            RadioButton = 0x0000002D,
            ComboBox = 0x0000002E,
            DropDownListBox = 0x0000002F,
            ProgressBar = 0x00000030,
            Dial = 0x00000031,
            HotKeyField = 0x00000032,
            Slider = 0x00000033,
            SpinBox = 0x00000034,
            DiagramData = 0x00000035,
            AnimationControl = 0x00000036,
            MathematicalEquation = 0x00000037,
            DropDownListButton = 0x00000038,
            DropDownMenuButton = 0x00000039,
            DropDownGridButton = 0x0000003A,
            BlankSpace = 0x0000003B,
            PageTabList = 0x0000003C,
            /// <summary>
            /// Clock holds the highest value, 0x3D or 61, which equals the count of members.
            /// </summary>
            Clock = 0x0000003D
        }
    }
}
