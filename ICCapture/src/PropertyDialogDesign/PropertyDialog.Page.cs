/*
 * Data holders for the dialog layout: named categories, each with a list of named pages that carry
 * a collapsed flag.
 */
using System.Collections.Generic;

namespace PropertyDialogDesign
{
    public class PropertyCategory
    {
        public string Name { get; set; }

        public List<PropertyPage> Pages { get; set; }
    }

    public class PropertyPage
    {
        public string Name { get; set; }

        public bool Collapsed { get; set; }
    }

}
