/*
 * Turns the XML of an XMLA Discover response into a collection of typed rowset objects. The
 * constructor unwraps the SOAP method response, treats the first child node of its return element
 * as the rowsets container, and passes it to ParseRowsets. ParseRowsets asks ResolveRowsetType for
 * the class matching the request type and creates one instance of it per "row" child element. A
 * request type with no mapping yields an empty collection.
 */
using System;
using System.Xml.Linq;
using ComponentArt.Silverlight.DataVisualization.Data.Soap;
using ComponentArt.Silverlight.DataVisualization.Data.Olap.Xmla;

namespace ComponentArt.Silverlight.DataVisualization.Data.Olap.Xmla.Client
{
    public class XmlaDiscoverResponse
    {
        public XmlaDiscoverResponse(XElement xmlElement, RequestType requestType)
        {
            SoapMethodResponse innerMethodResponse = new SoapMethodResponse(xmlElement);

            XElement returnElement = innerMethodResponse.ReturnValue as XElement;
            // If the return value is not an XElement, ReturnValue stays null rather than becoming
            // an empty collection.
            if (returnElement != null)
            {
                this.ReturnValue = this.ParseRowsets(returnElement.FirstNode as XElement, requestType);
            }
        }

        /// <summary>
        /// Typed as object, but the constructor only ever assigns a RowsetCollection to it.
        /// </summary>
        public object ReturnValue { get; set; }

        private RowsetCollection ParseRowsets(XElement rowsetsElement, RequestType requestType)
        {
            RowsetCollection rowsets = new RowsetCollection();

            Type rowsetType = this.ResolveRowsetType(requestType);
            if (rowsetType != null)
            {
                foreach (XElement childElement in rowsetsElement.Elements())
                {
                    // Matched by local name only, so the namespace of the row elements does not
                    // matter; other child elements are skipped.
                    if (childElement.Name.LocalName == "row")
                    {
                        // Each mapped type needs a public constructor taking one XElement,
                        // otherwise CreateInstance throws.
                        rowsets.Add(Activator.CreateInstance(rowsetType, childElement) as IRowset);
                    }
                }
            }

            return rowsets;
        }

        private Type ResolveRowsetType(RequestType requestType)
        {
            Type resolvedType = null;

            // Request types not listed here fall through and return null, which ParseRowsets
            // treats as no rows.
            switch (requestType)
            {
                case RequestType.DBSCHEMA_CATALOGS:
                    resolvedType = typeof(CatalogRowset);
                    break;
                case RequestType.MDSCHEMA_CUBES:
                    resolvedType = typeof(CubeRowset);
                    break;
                case RequestType.MDSCHEMA_DIMENSIONS:
                    resolvedType = typeof(DimensionRowset);
                    break;
                case RequestType.MDSCHEMA_MEASUREGROUPS:
                    resolvedType = typeof(MeasureGroupRowset);
                    break;
                case RequestType.MDSCHEMA_MEASUREGROUP_DIMENSIONS:
                    resolvedType = typeof(MeasureGroupDimensionRowset);
                    break;
                case RequestType.MDSCHEMA_MEASURES:
                    resolvedType = typeof(MeasureRowset);
                    break;
                case RequestType.MDSCHEMA_HIERARCHIES:
                    resolvedType = typeof(HierarchyRowset);
                    break;
                case RequestType.MDSCHEMA_LEVELS:
                    resolvedType = typeof(LevelRowset);
                    break;
                case RequestType.MDSCHEMA_MEMBERS:
                    resolvedType = typeof(MemberRowset);
                    break;
            }

            return resolvedType;
        }
    }
}
