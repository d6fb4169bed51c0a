using System;
using System.Linq;
using Model;
using Xunit;

/// <summary>Starts the SQL Server stand-in on a free port from the project's schema.</summary>
public class Veritabani
{
    public Veritabani()
    {
        // Port 0 lets the system pick a free port, which Port then reads back from the listener.
        var sunucu = SqlServerStub.SqlServer.Start(0, System.IO.Path.Combine(AppContext.BaseDirectory, "Database.sql"));
        Environment.SetEnvironmentVariable("DB_CONNECTION", $"Server=127.0.0.1,{sunucu.Port};User ID=sa;Password=sa");
    }
}

public class DataAccessTests : IClassFixture<Veritabani>
{
    /// <summary>
    /// SingleOrDefault gives null when the listing leaves the new subscriber out, which the
    /// inactive case at S2 relies on.
    /// </summary>
    private static Abone YeniAbone(string aboneNo, bool aktifmi = true)
    {
        Assert.True(DataAccess.SetAbone(new Abone { FirmaID = 1, AdSoyad = "Ali Veli", AboneNo = aboneNo, Tc = "123", SuBirimFiyati = 10, Aktifmi = aktifmi }));
        return DataAccess.GetListAbone(new Abone { FirmaID = 1, AboneNo = aboneNo }).SingleOrDefault();
    }

    /// <summary>
    /// The first counter is set five below the last one, so sonSayac 20 gives a reading from 15 to
    /// 20.
    /// </summary>
    private static AboneHareket Hareket(Abone abone, int entityID, float toplam, float odenen, DateTime tarih, int sonSayac = 0)
    {
        var hareket = new AboneHareket { FirmaID = 1, AboneID = abone.ID, EntityID = entityID, Toplam = toplam, Odenen = odenen, KayitTarihi = tarih, IlkSayac = sonSayac - 5, SonSayac = sonSayac };
        Assert.True(DataAccess.SetAboneHareket(hareket));
        // Last() takes the newest movement, assuming the list comes back in insertion order.
        return DataAccess.GetListAboneHareket(new AboneHareket { FirmaID = 1, AboneID = abone.ID }).Last();
    }

    [Fact]
    public void Giris_DogruSifreyleKullaniciyiYanlisSifreyleNullVerir()
    {
        Kullanici kullanici = DataAccess.Giris(new Kullanici { KullaniciAdi = "admin", Sifre = "admin" });
        Assert.Equal(1, kullanici.FirmaID);
        Assert.True(kullanici.Yoneticimi);
        Assert.Null(DataAccess.Giris(new Kullanici { KullaniciAdi = "admin", Sifre = "yanlis" }));
    }

    [Fact]
    public void SetFirma_GetFirmaIleOkunur()
    {
        Firma firma = DataAccess.GetFirma(1);
        Assert.Equal("Merkez", firma.Adi);
        firma.Telefon = "0212 555 00 00";
        // This changes the shared firm row for the rest of the class; no other test reads the
        // phone number.
        DataAccess.SetFirma(firma);
        Assert.Equal("0212 555 00 00", DataAccess.GetFirma(1).Telefon);
    }

    [Fact]
    public void SetAyarlar_GetAyarlarIleOkunur()
    {
        Ayarlar ayarlar = DataAccess.GetAyarlar(1);
        Assert.Equal(25, ayarlar.CopFiyati);
        // 1.5 is exact as a float, so the equality check can't fail on rounding.
        ayarlar.DigerGiderler = 1.5f;
        DataAccess.SetAyarlar(ayarlar);
        Assert.Equal(1.5f, DataAccess.GetAyarlar(1).DigerGiderler);
    }

    [Fact]
    public void SetAbone_SayacNosuzEkler_IDIleGunceller_GetListAboneFiltreler()
    {
        Abone abone = YeniAbone("S1");
        Assert.Equal("Ali Veli", abone.AdSoyad);
        // A subscriber saved without a meter number reads back as an empty string, not null.
        Assert.Equal("", abone.SayacNo);
        abone.AdSoyad = "Ayşe Yılmaz";
        Assert.True(DataAccess.SetAbone(abone));
        Assert.Equal("Ayşe Yılmaz", Assert.Single(DataAccess.GetListAbone(new Abone { FirmaID = 1, AboneNo = "S1" })).AdSoyad);

        // The inactive subscriber is saved (SetAbone returns true) but is not listed, neither here
        // nor in the full list below.
        Assert.Null(YeniAbone("S2", aktifmi: false));
        Assert.Equal("S1", Assert.Single(DataAccess.GetListAbone(new Abone { FirmaID = 1, ID = abone.ID })).AboneNo);
        var hepsi = DataAccess.GetListAbone(new Abone { FirmaID = 1 });
        Assert.Contains(hepsi, a => a.ID == abone.ID);
        Assert.DoesNotContain(hepsi, a => a.AboneNo == "S2");
    }

    [Fact]
    public void SetAboneHareket_EklerGuncellerSiler_BakiyeSilinmeyenlerinToplamEksiOdenenidir()
    {
        Abone abone = YeniAbone("H1");
        AboneHareket okuma = Hareket(abone, 1, 200, 0, DateTime.Now, 20);
        Assert.Equal(("Sayaç Okuma", "H1", "Ali Veli"), (okuma.EntityAdi, okuma.AboneNo, okuma.AdSoyad));
        Hareket(abone, 2, 0, 50.5f, DateTime.Now);
        AboneHareket silinecek = Hareket(abone, 1, 1000, 0, DateTime.Now);

        okuma.Toplam = 300;
        Assert.True(DataAccess.SetAboneHareket(okuma));
        silinecek.Silindimi = true;
        Assert.True(DataAccess.SetAboneHareket(silinecek));

        // Listing by subscriber number leaves out the deleted movement, so only the reading and
        // the payment remain.
        Assert.Equal(2, DataAccess.GetListAboneHareket(new AboneHareket { FirmaID = 1, AboneNo = "H1" }).Count);
        Assert.Equal(300, Assert.Single(DataAccess.GetListAboneHareket(new AboneHareket { FirmaID = 1, ID = okuma.ID })).Toplam);
        Assert.Empty(DataAccess.GetListAboneHareket(new AboneHareket { FirmaID = 1, ID = silinecek.ID }));
        // The balance takes the updated reading of 300, subtracts the 50.5 paid and leaves out the
        // deleted 1000, giving 249.5.
        Assert.Equal(249.5f, DataAccess.GetListAbone(new Abone { FirmaID = 1, AboneNo = "H1" })[0].Bakiye);
    }

    [Fact]
    public void GetAboneSayacBilgisi_TahsilatDegilEnSonOkumayiVerir()
    {
        Abone abone = YeniAbone("O1");
        Hareket(abone, 1, 10, 0, DateTime.Now, 20);
        Hareket(abone, 1, 10, 0, DateTime.Now, 35);
        Hareket(abone, 2, 0, 10, DateTime.Now, 99);
        AboneHareket sayac = DataAccess.GetAboneSayacBilgisi(new AboneHareket { FirmaID = 1, AboneID = abone.ID });
        // Readings 15 to 20 and 30 to 35 come before a payment carrying 94 to 99; the payment is
        // skipped and the latest reading gives (30, 35).
        Assert.Equal((30, 35), (sayac.IlkSayac, sayac.SonSayac));
    }

    [Fact]
    public void GetAboneHareket_TarihlerineVeAbonesineGoreTabloVerir()
    {
        Abone abone = YeniAbone("T1");
        Abone baska = YeniAbone("T2");
        Hareket(abone, 1, 10, 0, new DateTime(2026, 1, 5, 9, 0, 0));
        Hareket(abone, 2, 0, 20, new DateTime(2026, 1, 31, 18, 30, 0));
        Hareket(abone, 1, 30, 0, new DateTime(2026, 2, 1, 8, 0, 0));
        Hareket(baska, 1, 40, 0, new DateTime(2026, 1, 10));

        // The range keeps the 5th and the evening of the 31st but leaves out the 1st of the next
        // month and the other subscriber's row, so the totals are 10 and then 0.
        var tablo = DataAccess.GetAboneHareket(new AboneHareket { FirmaID = 1, AboneID = abone.ID, BasTar = new DateTime(2026, 1, 1), BitTar = new DateTime(2026, 1, 31) });
        // The cast to decimal requires the Toplam column to come back as a decimal type.
        Assert.Equal(new[] { 10m, 0m }, tablo.Rows.Cast<System.Data.DataRow>().Select(r => (decimal)r["Toplam"]));
    }

    [Fact]
    public void SetYaziciAyar_AlanlariylaKaydeder_YenidenKaydetmekAlanlariDegistirir()
    {
        var ayar = new YaziciAyar { FirmaID = 1, CiktiAdi = "Fatura", SayfaTipi = "A5", SolBosluk = 3 };
        ayar.YaziciAyarDetayis.Add(new YaziciAyarDetayi { FirmaID = 1, AyarAdi = "AboneNo", AyarBaslik = "Abone No", Uzunluk = 10, SatirNumarasi = 1 });
        ayar.YaziciAyarDetayis.Add(new YaziciAyarDetayi { FirmaID = 1, AyarAdi = "Toplam", AyarBaslik = "Toplam", Uzunluk = 8, SatirNumarasi = 2 });
        DataAccess.SetYaziciAyar(ayar);
        YaziciAyar kayitli = Assert.Single(DataAccess.GetYaziciAyarlari(1));
        Assert.Equal(("Fatura", 3), (kayitli.CiktiAdi, kayitli.SolBosluk));
        Assert.Equal(new[] { "AboneNo", "Toplam" }, kayitli.YaziciAyarDetayis.Select(d => d.AyarAdi));

        kayitli.YaziciAyarDetayis.RemoveAt(0);
        DataAccess.SetYaziciAyar(kayitli);
        Assert.Single(DataAccess.GetYaziciAyarlari(1));
        Assert.Equal(2, Assert.Single(DataAccess.GetYaziciAyarDetayi(kayitli.ID)).SatirNumarasi);
    }
}
