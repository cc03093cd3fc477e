using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;

namespace BelviLix.Plugins.Models.AHU
{
    /// <summary>
    /// The units sent to and received from the dimensioning software, in the one format that the connection and the
    /// import of a unit file share.
    /// </summary>
    [DataContract]
    public class AhuProject
    {
        public AhuProject()
        {
            Ahus = new List<BaseBelviLixAhu>();
        }

        [DataMember]
        public List<BaseBelviLixAhu> Ahus { get; set; }

        public static List<Type> GetKnownTypes()
        {
            return new List<Type> { typeof(AhuProject), typeof(BaseBelviLixAhu) };
        }

        /// <summary>
        /// Reads a project; knownTypes name the unit classes that it may hold.
        /// </summary>
        public static AhuProject Load(Stream stream, List<Type> knownTypes)
        {
            return (AhuProject)new DataContractSerializer(typeof(AhuProject), knownTypes).ReadObject(stream);
        }

        public void Save(Stream stream, List<Type> knownTypes)
        {
            new DataContractSerializer(typeof(AhuProject), knownTypes).WriteObject(stream, this);
        }
    }
}
