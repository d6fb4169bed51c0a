/*
 * Serializable data contract whose constructor sets ID to 0, the strings to empty, Aktifmi to true
 * and KayitTarihi to the creation time.
 */
namespace Model
{
    using System;
    using System.Runtime.Serialization;

    [DataContract]
    public class Firma
    {
        public Firma()
        {
            ID = 0;
            Adi = "";
            Unvani = "";
            Telefon = "";
            Adres = "";
            Aktifmi = true;
            // The local time is captured once, when the object is constructed, and not when it is
            // later saved or serialized.
            KayitTarihi = DateTime.Now;
        }
        [DataMember]
        public int ID { get; set; }

        [DataMember]
        public string Adi { get; set; }

        [DataMember]
        public string Unvani { get; set; }

        [DataMember]
        public string Telefon { get; set; }

        [DataMember]
        public string Adres { get; set; }

        [DataMember]
        public bool Aktifmi { get; set; }

        [DataMember]
        public DateTime KayitTarihi { get; set; }
    }

}
