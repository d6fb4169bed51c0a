/*
 * Serializable data contract with two strings, four integer Bosluk values and a list of
 * YaziciAyarDetayi items that is serialized nested inside it.
 */
namespace Model
{
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    [DataContract]
    public class YaziciAyar
    {
        public YaziciAyar()
        {
            ID = 0;
            FirmaID = 0;
            CiktiAdi = "";
            SayfaTipi = "";
            SolBosluk = 0;
            SagBosluk = 0;
            UstBosluk = 0;
            AltBosluk = 0;
            // Starting with an empty list lets callers Add detail items without a null check. A
            // deserialized object whose list element is absent still has null here.
            YaziciAyarDetayis = new List<YaziciAyarDetayi>();
        }
        [DataMember]
        public int ID { get; set; }
        [DataMember]
        public int FirmaID { get; set; }
        [DataMember]
        public string CiktiAdi { get; set; }
        [DataMember]
        public string SayfaTipi { get; set; }
        [DataMember]
        public int SolBosluk { get; set; }
        [DataMember]
        public int SagBosluk { get; set; }
        [DataMember]
        public int UstBosluk { get; set; }
        [DataMember]
        public int AltBosluk { get; set; }
        [DataMember]
        public List<YaziciAyarDetayi> YaziciAyarDetayis { get; set; }
    }

}
