using System.Windows.Forms;
namespace S16Tool.Resources
{
    /// <summary>
    /// All flags default to false, which hides every menu. As a struct it is copied on assignment,
    /// so a change must be written back to take effect.
    /// </summary>
    public struct MenuVisibility
    {
        /// <summary>
        /// Megmutatja, hogy a kommunikáció menü látszódjon-e a felületen.
        /// </summary>
        public bool communication;
        /// <summary>
        /// /Megmutatja, hogy a készülékinformáció menü látszódjon-e a felületen.
        /// </summary>
        public bool deviceInformation;
        /// <summary>
        /// /Megmutatja, hogy a paraméterek menü látszódjon-e a felületen.
        /// </summary>
        public bool parameters;
        /// <summary>
        /// /Megmutatja, hogy a rendszerbeállítások menü látszódjon-e a felületen.
        /// </summary>
        public bool systemSettings;
        /// <summary>
        /// /Megmutatja, hogy a live adatok menü látszódjon-e a felületen.
        /// </summary>
        public bool online;
        /// <summary>
        /// /Megmutatja, hogy az események menü látszódjon-e a felületen.
        /// </summary>
        public bool events;
        /// <summary>
        /// /Megmutatja, hogy a súgó menü látszódjon-e a felületen.
        /// </summary>
        public bool help;
        /// <summary>
        /// /Megmutatja, hogy a haladó menü látszódjon-e a felületen.
        /// </summary>
        public bool advanced;
        /// <summary>
        /// /Megmutatja, hogy az offset beállítások látszódjon-e a felületen.
        /// </summary>
        public bool corrections;
        /// <summary>
        /// /Megmutatja, hogy a LED nyomtatvány nyomtatás gomb látszon-e.
        /// </summary>
        public bool printLedTitles;
        //Innentől jön a vissza gomb
        public bool backMenu;


        /// <summary>
        /// The array follows the field order, with backMenu last and 11 entries; a new field has to
        /// be added here too, at a position that readers of the array expect.
        /// </summary>
        public bool[] GetArray()
        {
            return new[] { communication, deviceInformation, parameters, systemSettings, online, events, help, advanced, corrections, printLedTitles,backMenu };
        }
    }
}
