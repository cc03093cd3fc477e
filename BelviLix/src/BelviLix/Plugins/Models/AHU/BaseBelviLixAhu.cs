using System.Runtime.Serialization;

namespace BelviLix.Plugins.Models.AHU
{
    /// <summary>
    /// An air handling unit as the plugin and the dimensioning software exchange it. Air flows are in l/s and
    /// pressure drops in Pa; an ElementId of 0 means that the unit is not placed in the model.
    /// </summary>
    [DataContract]
    public class BaseBelviLixAhu
    {
        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public int ElementId { get; set; }

        [DataMember]
        public double SupplyAirFlow { get; set; }

        [DataMember]
        public double ExhaustAirFlow { get; set; }

        [DataMember]
        public double SupplyPressureDrop { get; set; }

        [DataMember]
        public double ExhaustPressureDrop { get; set; }

        /// <summary>
        /// Address of the unit's Revit family, given by the dimensioning software.
        /// </summary>
        [DataMember]
        public string FamilyFile { get; set; }

        [DataMember]
        public string TechnicalData { get; set; }
    }
}
