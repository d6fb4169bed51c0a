-- The back end's database for Microsoft SQL Server. Batches are separated by GO.
CREATE TABLE SFirma (
    ID int IDENTITY(1,1) PRIMARY KEY,
    Adi nvarchar(100) NOT NULL,
    Unvani nvarchar(250) NOT NULL,
    Adres nvarchar(250) NOT NULL,
    Telefon nvarchar(20) NOT NULL,
    Aktifmi bit NOT NULL DEFAULT 1
);
CREATE TABLE SAyarlar (
    ID int IDENTITY(1,1) PRIMARY KEY,
    FirmaID int NOT NULL REFERENCES SFirma (ID),
    SuBirimFiyati float NOT NULL,
    CopFiyati float NOT NULL,
    SaatFiyati float NOT NULL,
    DepolamaFiyati float NOT NULL,
    OkumaFiyati float NOT NULL,
    DigerGiderler float NOT NULL
);
CREATE TABLE SKullanici (
    ID int IDENTITY(1,1) PRIMARY KEY,
    KullaniciAdi nvarchar(50) NOT NULL,
    Sifre nvarchar(50) NOT NULL,
    AdSoyad nvarchar(100) NOT NULL,
    Aktifmi bit NOT NULL,
    FirmaID int NOT NULL REFERENCES SFirma (ID),
    Yoneticimi bit NOT NULL
);
CREATE TABLE SAbone (
    ID int IDENTITY(1,1) PRIMARY KEY,
    AdSoyad nvarchar(100) NOT NULL,
    AboneNo nvarchar(50) NOT NULL,
    SayacNo nvarchar(50) NOT NULL,
    Telefon nvarchar(20) NOT NULL,
    Tc nvarchar(11) NOT NULL,
    SuBirimFiyati money NOT NULL,
    Adres nvarchar(250) NOT NULL,
    FirmaID int NOT NULL REFERENCES SFirma (ID),
    Aktifmi bit NOT NULL
);
-- Movement kinds: 1 is a meter reading, 2 a payment.
CREATE TABLE SEntity (
    EntityID int PRIMARY KEY,
    EntityAdi nvarchar(50) NOT NULL
);
CREATE TABLE SAboneHareket (
    ID int IDENTITY(1,1) PRIMARY KEY,
    AboneID int NOT NULL REFERENCES SAbone (ID),
    IlkSayac int NOT NULL,
    SonSayac int NOT NULL,
    TuketimMiktari int NOT NULL,
    TuketimTutari money NOT NULL,
    Toplam money NOT NULL,
    Odenen money NOT NULL,
    EntityID int NOT NULL REFERENCES SEntity (EntityID),
    FaturaNo int NOT NULL,
    KullaniciID int NOT NULL,
    FirmaID int NOT NULL REFERENCES SFirma (ID),
    KayitTarihi datetime NOT NULL,
    Silindimi bit NOT NULL
);
CREATE TABLE SMobilYaziciAyarlari (
    ID int IDENTITY(1,1) PRIMARY KEY,
    FirmaID int NOT NULL REFERENCES SFirma (ID),
    CiktiAdi nvarchar(100) NOT NULL,
    SayfaTipi nvarchar(50) NOT NULL,
    SolBosluk int NOT NULL,
    SagBosluk int NOT NULL,
    UstBosluk int NOT NULL,
    AltBosluk int NOT NULL
);
CREATE TABLE SMobilYaziciAyarDetay (
    ID int IDENTITY(1,1) PRIMARY KEY,
    AyarID int NOT NULL REFERENCES SMobilYaziciAyarlari (ID),
    FirmaID int NOT NULL,
    AyarAdi nvarchar(50) NOT NULL,
    AyarBaslik nvarchar(100) NOT NULL,
    Baslangic int NOT NULL,
    Uzunluk int NOT NULL,
    SatirNumarasi int NOT NULL,
    SutunNumarasi int NOT NULL
);
GO
CREATE VIEW ViewAboneHareket AS
SELECT H.*, A.AdSoyad, A.AboneNo, E.EntityAdi
FROM SAboneHareket H
INNER JOIN SAbone A ON A.ID = H.AboneID
INNER JOIN SEntity E ON E.EntityID = H.EntityID
GO
CREATE TYPE TypeYaziciAyarDetay AS TABLE (
    AyarID int,
    FirmaID int,
    AyarAdi nvarchar(50),
    AyarBaslik nvarchar(100),
    Baslangic int,
    Uzunluk int,
    SatirNumarasi int,
    SutunNumarasi int
)
GO
CREATE PROCEDURE spAboneHareketleri
    @FirmaID int, @AboneID int, @BasTar date, @BitTar date
AS
SELECT * FROM ViewAboneHareket
WHERE FirmaID = @FirmaID AND AboneID = @AboneID AND Silindimi = 0
    AND CAST(KayitTarihi AS date) BETWEEN @BasTar AND @BitTar
ORDER BY KayitTarihi, ID;
GO
CREATE PROCEDURE spAddYaziciAyar
    @ID int, @FirmaID int, @CiktiAdi nvarchar(100), @SayfaTipi nvarchar(50),
    @SolBosluk int, @SagBosluk int, @UstBosluk int, @AltBosluk int,
    @TypeYaziciAyarDetay TypeYaziciAyarDetay READONLY
AS
INSERT INTO SMobilYaziciAyarlari (FirmaID, CiktiAdi, SayfaTipi, SolBosluk, SagBosluk, UstBosluk, AltBosluk)
SELECT @FirmaID, @CiktiAdi, @SayfaTipi, @SolBosluk, @SagBosluk, @UstBosluk, @AltBosluk WHERE @ID = 0;
UPDATE SMobilYaziciAyarlari SET FirmaID = @FirmaID, CiktiAdi = @CiktiAdi, SayfaTipi = @SayfaTipi,
    SolBosluk = @SolBosluk, SagBosluk = @SagBosluk, UstBosluk = @UstBosluk, AltBosluk = @AltBosluk
WHERE ID = @ID;
DELETE FROM SMobilYaziciAyarDetay WHERE AyarID = @ID;
INSERT INTO SMobilYaziciAyarDetay (AyarID, FirmaID, AyarAdi, AyarBaslik, Baslangic, Uzunluk, SatirNumarasi, SutunNumarasi)
SELECT (SELECT ISNULL(NULLIF(@ID, 0), MAX(ID)) FROM SMobilYaziciAyarlari),
    FirmaID, AyarAdi, AyarBaslik, Baslangic, Uzunluk, SatirNumarasi, SutunNumarasi
FROM @TypeYaziciAyarDetay;
SELECT ISNULL(NULLIF(@ID, 0), MAX(ID)) FROM SMobilYaziciAyarlari;
GO
INSERT INTO SFirma (Adi, Unvani, Adres, Telefon, Aktifmi) VALUES ('Merkez', 'Merkez Su Isletmesi', 'Merkez', '', 1);
INSERT INTO SAyarlar (FirmaID, SuBirimFiyati, CopFiyati, SaatFiyati, DepolamaFiyati, OkumaFiyati, DigerGiderler)
VALUES (1, 10, 25, 0, 0, 0, 0);
INSERT INTO SKullanici (KullaniciAdi, Sifre, AdSoyad, Aktifmi, FirmaID, Yoneticimi) VALUES ('admin', 'admin', 'Yonetici', 1, 1, 1);
INSERT INTO SEntity (EntityID, EntityAdi) VALUES (1, 'Sayaç Okuma');
INSERT INTO SEntity (EntityID, EntityAdi) VALUES (2, 'Tahsilat');
