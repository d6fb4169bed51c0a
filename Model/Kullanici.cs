/*
 * Serializable data contract whose constructor gives the strings an empty value, both IDs zero,
 * Yoneticimi false and Aktifmi true.
 */
namespace Model
{
    using System.Runtime.Serialization;

    [DataContract]
    public class Kullanici
    {
        public Kullanici()
        {
            ID = 0;
            FirmaID = 0;
            KullaniciAdi = "";
            Sifre = "";
            AdSoyad = "";
            // A new instance starts with Yoneticimi false and Aktifmi true. A deserialized
            // instance that lacks these members gets false for both, because constructors are
            // skipped.
            Yoneticimi = false;
            Aktifmi = true;
        }

        [DataMember]
        public int ID { get; set; }
        [DataMember]
        public int FirmaID { get; set; }

        [DataMember]
        public string KullaniciAdi { get; set; }

        [DataMember]
        public string Sifre { get; set; }

        [DataMember]
        public string AdSoyad { get; set; }

        [DataMember]
        public bool Yoneticimi { get; set; }

        [DataMember]
        public bool Aktifmi { get; set; }
    }

}
