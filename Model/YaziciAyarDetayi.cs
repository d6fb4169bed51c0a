/*
 * Serializable data contract of three integer IDs, two strings and four integers, all set to zero
 * or empty by the constructor.
 */
namespace Model
{
    using System.Runtime.Serialization;

    [DataContract]
    public class YaziciAyarDetayi
    {
        /// <summary>
        /// Baslangic, Uzunluk, SatirNumarasi and SutunNumarasi all start at 0, so a fresh instance
        /// cannot be told apart from one whose values were set to 0 on purpose.
        /// </summary>
        public YaziciAyarDetayi()
        {
            ID = 0;
            AyarID = 0;
            FirmaID = 0;
            AyarAdi = "";
            AyarBaslik = "";
            Baslangic = 0;
            Uzunluk = 0;
            SatirNumarasi = 0;
            SutunNumarasi = 0;
        }
        [DataMember]
        public int ID { get; set; }
        [DataMember]
        public int AyarID { get; set; }
        [DataMember]
        public int FirmaID { get; set; }
        [DataMember]
        public string AyarAdi { get; set; }
        [DataMember]
        public string AyarBaslik { get; set; }
        [DataMember]
        public int Baslangic { get; set; }
        [DataMember]
        public int Uzunluk { get; set; }
        [DataMember]
        public int SatirNumarasi { get; set; }
        [DataMember]
        public int SutunNumarasi { get; set; }
    }
}
