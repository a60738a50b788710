/*
 * Loads the property dialog's description and layout from two embedded XML resources when a
 * PropertyDescription is constructed. LoadDescription turns each property entry into a Property
 * with its Element list. It parses the optional Available and Visible conditions into Expression
 * trees, which are evaluated later against a device. LoadCategories reads the layout into
 * categories of pages and passes category and page names through
 * PropertyDialogController.GetLocalized. Malformed XML or a missing required node throws out of
 * the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using ICCapture.Net.Properties;

namespace PropertyDialogDesign
{
    /// <summary>
    /// One property entry. LoadDescription always sets Category, Name and ID, while the two
    /// conditions stay null when their XML node is absent.
    /// </summary>
    public class Property
    {
        public string Category { get; set; }
        public string Name { get; set; }
        public string ID { get; set; }

        public List<Element> Elements { get; set; }

        public Expr AvailableExpression { get; set; }
        public Expr VisibleExpression { get; set; }
    }

    /// <summary>
    /// One element of a property. Only ID is required; the other strings stay null when their node
    /// is missing.
    /// </summary>
    public class Element
    {
        public string Name { get; set; }
        public string ID { get; set; }
        public string Header { get; set; }
        public string Description { get; set; }
        public string Page { get; set; }

        public Expr AvailableExpression { get; set; }
        public Expr VisibleExpression { get; set; }
    }

    public class PropertyDescription
	{
        #region properties
		public List<Property> Description { get; private set; }
		public List<PropertyCategory> Categories { get; private set; }
        #endregion
        #region construction
		public PropertyDescription()
		{
			Description = LoadDescription();
			Categories = LoadCategories();
		}

        static List<PropertyCategory> LoadCategories()
        {
			List<PropertyCategory> categories = new List<PropertyCategory>();
			var document = XDocument.Parse(Resources.properties_layout).Elements();
			foreach(var elem in document)
			{
				// Expected layout: a root, then category elements with a name attribute, then
				// grouping elements whose children are the pages.
				foreach (var cat in elem.Elements())
				{
					var key = PropertyDialogController.GetLocalized(cat.Attribute("name").Value);

					var pages =
						from page in cat.Elements()
						select page;

					List<PropertyPage> list = new List<PropertyPage>();

					foreach(var page in pages)
					{
						// The page entries of every child of a category are flattened into one
						// list in document order.
						foreach (var values in page.Elements())
						{
							var pageKey = PropertyDialogController.GetLocalized(values.Attribute("name").Value);
							// A missing name or collapsed attribute throws NullReferenceException.
							// Convert.ToBoolean accepts only "True" or "False", ignoring case, and
							// otherwise throws FormatException.
							var isCollapsed = values.Attribute("collapsed").Value;

							list.Add(new PropertyPage() { Name = pageKey, Collapsed = Convert.ToBoolean(isCollapsed) });
						}
					}
					categories.Add(new PropertyCategory() { Name = key, Pages = list });
				}
			}
			return categories;
        }
        
        static List<Property> LoadDescription()
        {
            var list = new List<Property>();
            var document = XDocument.Parse(Resources.property_desc).Elements();
            foreach (var docElement in document)
            {
                // The Category, Name, ID and Elements children are required. Element returns null
                // when one is missing, and reading Value or Elements on that null throws.
                foreach (var propertyElement in docElement.Elements())
                {
                    var newProp = new Property();
                    newProp.Elements = new List<Element>();
                    newProp.Category = propertyElement.Element("Category").Value;
                    newProp.Name = propertyElement.Element("Name").Value;
                    newProp.ID= propertyElement.Element("ID").Value;

                    var elementAvailable = propertyElement.Element("Available");
                    if (elementAvailable != null)
                        newProp.AvailableExpression = new Expression(elementAvailable);

                    var elementVisible = propertyElement.Element("Visible");
                    if (elementVisible != null)
                        newProp.VisibleExpression = new Expression(elementVisible);

                    var elements = propertyElement.Element("Elements").Elements();

                    foreach (var el in elements)
                    {
                        var newEl = new Element();
                        var elementName = el.Element("Name");
                        if (elementName != null)
                            newEl.Name = elementName.Value;
                        newEl.ID = el.Element("ID").Value;

                        var elementHeader = el.Element("Header");
                        if (elementHeader != null)
                        {
                            newEl.Header = elementHeader.Value;
                            // Only CR LF pairs are removed before trimming, e.g. "\r\n  Gain\r\n"
                            // becomes "Gain".
                            newEl.Header = newEl.Header.Replace("\r\n", "");
                            newEl.Header = newEl.Header.Trim();
                        }

                        var elementDescription = el.Element("Description");
                        if (elementDescription != null)
                        {
                            newEl.Description = elementDescription.Value;
                            // Here only LF is removed, so a CR inside the text stays. Trim then
                            // strips the surrounding whitespace, including any CR.
                            newEl.Description = newEl.Description.Replace("\n", "");
                            newEl.Description = newEl.Description.Trim();
                        }
 
                        var elementPage = el.Element("Page");
                        if (elementPage != null)
                            newEl.Page = elementPage.Value;

                        var elementAvailable2 = el.Element("Available");
                        // Element conditions are parsed independently of the property's own
                        // conditions, and nothing here combines them.
                        if (elementAvailable2 != null)
                            newEl.AvailableExpression = new Expression(elementAvailable2);

                        var elementVisible2 = el.Element("Visible");
                        if (elementVisible2 != null)
                            newEl.VisibleExpression = new Expression(elementVisible2);

                        newProp.Elements.Add(newEl);
                    }
                    list.Add(newProp);
                }
            }
            return list;
        }
        #endregion

	}
}
