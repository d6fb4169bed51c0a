/*
 * Serializable data contract for a record keyed by ID and FirmaID. Its constructor gives every
 * string an empty value, the numbers zero and Aktifmi true.
 */
namespace Model
{
    using System.Runtime.Serialization;

    [DataContract]
    public class Abone
    {
        /// <summary>
        /// These defaults apply only to objects built with new, because DataContractSerializer
        /// skips constructors and leaves absent members null or 0.
        /// </summary>
        public Abone()
        {
            ID = 0;
            FirmaID = 0;
            AdSoyad = "";
            AboneNo = "";
            SayacNo = "";
            Telefon = "";
            Tc = "";
            Bakiye = 0;
            Adres = "";
            Aktifmi = true;
        }
        [DataMember]
        public int ID { get; set; }
        [DataMember]
        public int FirmaID { get; set; }

        [DataMember]
        public string AdSoyad { get; set; }

        [DataMember]
        public string AboneNo { get; set; }

        [DataMember]
        public string SayacNo { get; set; }

        [DataMember]
        public string Telefon { get; set; }

        [DataMember]
        public string Tc { get; set; }

        [DataMember]
        public string Adres { get; set; }

        [DataMember]
        public float Bakiye { get; set; }
        /// <summary>
        /// The constructor never sets SuBirimFiyati, so it starts at 0 like any float field.
        /// </summary>
        [DataMember]
        public float SuBirimFiyati { get; set; }
        [DataMember]
        public bool Aktifmi { get; set; }
    }

}
