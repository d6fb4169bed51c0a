/*
 * Serializable data contract holding integer counters, float amounts, three timestamps and
 * descriptive strings. Its constructor fills in defaults before the object is used.
 */
namespace Model
{
    using System;
    using System.Runtime.Serialization;

    [DataContract]
    public class AboneHareket
    {
        /// <summary>
        /// DataContractSerializer does not run this constructor, so a deserialized instance that
        /// lacks a member keeps a null string, a zero number or DateTime.MinValue instead of these
        /// defaults.
        /// </summary>
        public AboneHareket()
        {
            ID = 0;
            AboneID = 0;
            AboneNo = "";
            AdSoyad = "";
            EntityAdi = "";
            FirmaID = 0;
            IlkSayac = 0;
            SonSayac = 0;
            TuketimMiktari = 0;
            TuketimTutari = 0;
            Toplam = 0;
            Odenen = 0;
            // EntityID is the only numeric member that defaults to 1 instead of 0.
            EntityID = 1;
            KullaniciID = 0;
            Silindimi = false;
            // Each DateTime.Now is read separately, so the three local timestamps can differ by a
            // few ticks.
            KayitTarihi = DateTime.Now;
            BasTar = DateTime.Now;
            BitTar = DateTime.Now;
        }
        [DataMember]
        public int ID { get; set; }
        [DataMember]
        public int AboneID { get; set; }
        [DataMember]
        public int FirmaID { get; set; }
        [DataMember]
        public int IlkSayac { get; set; }
        [DataMember]
        public int SonSayac { get; set; }
        [DataMember]
        public int TuketimMiktari { get; set; }
        [DataMember]
        public float TuketimTutari { get; set; }
        [DataMember]
        public float Toplam { get; set; }
        [DataMember]
        public float Odenen { get; set; }
        [DataMember]
        public int EntityID { get; set; }
        /// <summary>
        /// The constructor never sets FaturaNo, so it starts at 0.
        /// </summary>
        [DataMember]
        public int FaturaNo { get; set; }
        [DataMember]
        public int KullaniciID { get; set; }
        [DataMember]
        public bool Silindimi { get; set; }
        [DataMember]
        public DateTime KayitTarihi { get; set; }
        [DataMember]
        public DateTime BasTar { get; set; }
        [DataMember]
        public DateTime BitTar { get; set; }
        [DataMember]
        public string AboneNo { get; set; }
        [DataMember]
        public string AdSoyad { get; set; }
        [DataMember]
        public string EntityAdi { get; set; }
    }
}
