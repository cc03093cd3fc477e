/*
 * Checks a placed unit against its connected ductwork. The public Validate has
 * BelviLixMgr.ReadConnectedDuctwork fill a scratch BaseBelviLixAhu with the ductwork's flows and
 * pressure drops. The private Validate then compares the supply side and the exhaust side in turn,
 * adding its warnings to one shared list. The CustomerData property is set when the unit is
 * selected, but Validate reads its customerData argument instead.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using BelviLix.Plugins.Models;
using BelviLix.Plugins.Models.AHU;
using BelviLix.Plugins.Revit;
using BelviLix.Plugins.Revit.AHU;

namespace BelviLix.Plugins.Application.AHU
{
    [DataContract]
    public class PluginAhu : BelviLixAhu
    {
        /// <summary>
        /// The tolerance is relative to the unit's own air flow. For 1000 l/s, a ductwork flow of
        /// 1040 differs by 40, which is not above 50, so there is no warning; 1060 gives a warning.
        /// A unit flow of 0 warns on any nonzero ductwork flow.
        /// </summary>
        private const double airFlowTolerance = 0.05;

        public CustomerData CustomerData { get; set; }

        /// <summary>
        /// A warning, naming unit and side, for each air flow that the connected ductwork asks that differs from the
        /// unit's by more than 5 % and, unless airFlowsOnly, each pressure drop above the unit's.
        /// </summary>
        public List<string> Validate(CustomerData customerData, bool airFlowsOnly)
        {
            // A fresh scratch unit keeps the ductwork figures apart from this unit's dimensioned
            // values, which the comparison needs intact.
            BaseBelviLixAhu ductwork = new BaseBelviLixAhu();
            BelviLixMgr.ReadConnectedDuctwork(this, ductwork);

            List<string> warnings = new List<string>();
            // Each warning is prefixed with the customer, the unit name and the side, so that the
            // lines from several units can be told apart in one list.
            string unit = customerData.Customer + " air handling unit " + Name;
            Validate(warnings, unit + ", supply side", SupplyAirFlow, ductwork.SupplyAirFlow, SupplyPressureDrop, ductwork.SupplyPressureDrop, airFlowsOnly);
            Validate(warnings, unit + ", exhaust side", ExhaustAirFlow, ductwork.ExhaustAirFlow, ExhaustPressureDrop, ductwork.ExhaustPressureDrop, airFlowsOnly);
            return warnings;
        }

        private static void Validate(List<string> warnings, string side, double airFlow, double ductworkAirFlow, double pressureDrop, double ductworkPressureDrop, bool airFlowsOnly)
        {
            if (Math.Abs(ductworkAirFlow - airFlow) > airFlow * airFlowTolerance)
                warnings.Add(string.Format("{0}: the ductwork asks an air flow of {1:0} l/s, the unit is dimensioned for {2:0} l/s.", side, ductworkAirFlow, airFlow));

            // The comparison is strict, so a ductwork drop equal to the unit's gives no warning.
            if (!airFlowsOnly && ductworkPressureDrop > pressureDrop)
                warnings.Add(string.Format("{0}: the pressure drop of the ductwork, {1:0} Pa, is above the unit's {2:0} Pa.", side, ductworkPressureDrop, pressureDrop));
        }
    }
}
