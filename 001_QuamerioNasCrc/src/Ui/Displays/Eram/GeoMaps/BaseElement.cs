/*
 * Abstract base giving derived elements a filter list (starting empty), an optional color, Bcg and
 * TdmOnly.
 */
using System.Collections.Generic;
using System.Drawing;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.GeoMaps {
    public abstract class BaseElement {
        public List<int> Filters { get; set; } = [];
        public Color? Color { get; set; }
        public int Bcg { get; set; }
        public bool TdmOnly { get; set; }
    }
}
