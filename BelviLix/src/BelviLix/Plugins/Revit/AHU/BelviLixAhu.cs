using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Autodesk.Revit.DB;
using BelviLix.Plugins.Application.AHU;
using BelviLix.Plugins.Models.AHU;

namespace BelviLix.Plugins.Revit.AHU
{
    /// <summary>
    /// A unit placed in the Revit model.
    /// </summary>
    [DataContract]
    public class BelviLixAhu : BaseBelviLixAhu
    {
        /// <summary>
        /// The placed family instance; not serialized.
        /// </summary>
        public FamilyInstance Element { get; set; }

        public static List<Type> GetKnownTypes()
        {
            return new List<Type> { typeof(BelviLixAhu), typeof(PluginAhu) };
        }

        /// <summary>
        /// True when every connector of the unit is connected.
        /// </summary>
        public bool IsConnectedToDucts()
        {
            return GetConnectors().All(connector => connector.IsConnected);
        }

        /// <summary>
        /// True when every connector of the unit has an air flow, that is when the ductwork has been balanced.
        /// </summary>
        public bool IsCalculated()
        {
            return GetConnectors().All(connector => connector.Flow > 0);
        }

        internal IEnumerable<Connector> GetConnectors()
        {
            return Element.MEPModel.ConnectorManager.Connectors.Cast<Connector>();
        }
    }
}
