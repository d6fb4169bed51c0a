/*
 * Logs in as admin and stops when the login gives null. It then reads the firm and its settings,
 * adds a subscriber numbered from the current list and records one meter reading and one payment
 * for it. Last, it prints balances, the latest counters and this month's movements.
 */
using System;
using System.Data;
using Model;

// Calls the data layer as a caller would; DB_CONNECTION points at the database.
Kullanici kullanici = DataAccess.Giris(new Kullanici { KullaniciAdi = "admin", Sifre = "admin" });
if (kullanici == null)
{
    Console.WriteLine("Kullanıcı adı veya şifre yanlış.");
    return;
}
Firma firma = DataAccess.GetFirma(kullanici.FirmaID);
Ayarlar ayarlar = DataAccess.GetAyarlar(firma.ID);
Console.WriteLine($"{kullanici.AdSoyad}, {firma.Unvani}: su birim fiyatı {ayarlar.SuBirimFiyati}, çöp {ayarlar.CopFiyati}");

// The next number is the count of listed subscribers plus one; with three listed, the new one gets
// A4.
string aboneNo = "A" + (DataAccess.GetListAbone(new Abone { FirmaID = firma.ID }).Count + 1);
DataAccess.SetAbone(new Abone { FirmaID = firma.ID, AdSoyad = "Ayşe Yılmaz", AboneNo = aboneNo, SuBirimFiyati = ayarlar.SuBirimFiyati });
Abone abone = DataAccess.GetListAbone(new Abone { FirmaID = firma.ID, AboneNo = aboneNo })[0];

AboneHareket okuma = new AboneHareket { FirmaID = firma.ID, AboneID = abone.ID, KullaniciID = kullanici.ID };
// The new reading starts where the last saved reading ended, so consecutive readings chain without
// a gap.
okuma.IlkSayac = DataAccess.GetAboneSayacBilgisi(okuma).SonSayac;
okuma.SonSayac = okuma.IlkSayac + 18;
okuma.TuketimMiktari = okuma.SonSayac - okuma.IlkSayac;
okuma.TuketimTutari = okuma.TuketimMiktari * abone.SuBirimFiyati;
// With a unit price of 10 and a waste fee of 25, 18 units give 180 for consumption and 205 in
// total.
okuma.Toplam = okuma.TuketimTutari + ayarlar.CopFiyati;
DataAccess.SetAboneHareket(okuma);
// Kind 2 carries only a paid amount, as the tests use it, so this lowers the balance without
// counting as a reading.
DataAccess.SetAboneHareket(new AboneHareket { FirmaID = firma.ID, AboneID = abone.ID, KullaniciID = kullanici.ID, EntityID = 2, Odenen = 100 });

foreach (Abone a in DataAccess.GetListAbone(new Abone { FirmaID = firma.ID }))
    Console.WriteLine($"Abone {a.AboneNo} {a.AdSoyad}: bakiye {a.Bakiye}");
AboneHareket sayac = DataAccess.GetAboneSayacBilgisi(okuma);
Console.WriteLine($"Son okuma: {sayac.IlkSayac} - {sayac.SonSayac}");
DateTime ayBasi = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
// The range runs from the first day of this month to its last day; the tests show the end day
// counts in full.
DataTable hareketler = DataAccess.GetAboneHareket(new AboneHareket { FirmaID = firma.ID, AboneID = abone.ID, BasTar = ayBasi, BitTar = ayBasi.AddMonths(1).AddDays(-1) });
foreach (DataRow satir in hareketler.Rows)
    Console.WriteLine($"{satir["KayitTarihi"]} {satir["EntityAdi"]}: tüketim {satir["TuketimMiktari"]}, toplam {satir["Toplam"]}, ödenen {satir["Odenen"]}");
