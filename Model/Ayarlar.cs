/*
 * Serializable data contract of an ID, a FirmaID and six float values.
 */
namespace Model
{
    using System.Runtime.Serialization;

    /// <summary>
    /// The class has no constructor, so every member is 0 until it is set, both after new and after
    /// deserialization.
    /// </summary>
    [DataContract]
    public class Ayarlar
    {
        [DataMember]
        public int ID { get; set; }
        [DataMember]
        public int FirmaID { get; set; }
        [DataMember]
        public float SuBirimFiyati { get; set; }
        [DataMember]
        public float CopFiyati { get; set; }
        [DataMember]
        public float SaatFiyati { get; set; }
        [DataMember]
        public float DepolamaFiyati { get; set; }
        [DataMember]
        public float OkumaFiyati { get; set; }
        [DataMember]
        public float DigerGiderler { get; set; }
    }

}
