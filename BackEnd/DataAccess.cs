/*
 * Maps rows of the subscriber-billing tables (SKullanici, SAbone, SAboneHareket, SAyarlar, SFirma
 * and the printer-layout tables) to model objects, and writes those objects back. Each method
 * opens its own DbManager in a using block. It adds parameters to that manager's DataCommand and
 * only then passes SQL text or a procedure name to a Get or Run call, so no connection or
 * parameter set is shared between calls. Most reads are scoped by FirmaID, and the movement reads
 * skip rows whose Silindimi is set, the flag SetAboneHareket writes.
 */
using DbManager;
using Helper;
using Model;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

/// <summary>
/// Holds no state, so its methods are independent and can be called in any order.
/// </summary>
public static class DataAccess
{
    /// <summary>
    /// Looks up the user whose KullaniciAdi and Sifre both match the given object. It returns a new
    /// Kullanici built from that row, or null when no row matches. The argument is only read for
    /// those two values.
    /// </summary>
    public static Kullanici Giris(Kullanici kullanici)
    {
        // Stays null unless the reader yields a row, which is how a failed match reaches the
        // caller.
        Kullanici model = null;
        using (DbManager.DbManager dbManager = new DbManager.DbManager())
        {
            string komut = "select * from SKullanici where KullaniciAdi=@Adi and Sifre=@sifre";
            // Parameters have to be on DataCommand before GetDataReader runs the text, since the
            // query only names them.
            dbManager.DataCommand.Parameters.Add("@adi", SqlDbType.VarChar).Value = kullanici.KullaniciAdi;
            dbManager.DataCommand.Parameters.Add("@sifre", SqlDbType.VarChar).Value = kullanici.Sifre;
            SqlDataReader reader = dbManager.GetDataReader(komut);
            // If several rows match, each pass replaces model, so the last row read is the one
            // returned. Aktifmi and Yoneticimi are copied as read, and this method does not turn
            // away a user whose Aktifmi is false.
            while (reader.Read())
            {
                model = new Kullanici
                {
                    ID = Helper.Helper.ToInt32(reader["ID"]),
                    KullaniciAdi = reader["KullaniciAdi"].ToString(),
                    Sifre = reader["Sifre"].ToString(),
                    AdSoyad = reader["AdSoyad"].ToString(),
                    Aktifmi = Helper.Helper.ToBoolean(reader["Aktifmi"]),
                    FirmaID = Helper.Helper.ToInt32(reader["FirmaID"]),
                    Yoneticimi = Helper.Helper.ToBoolean(reader["Yoneticimi"]),
                };
            }

            // Returning inside the using block still disposes the manager, after the model has
            // been built.
            return model;
        }
    }

    /// <summary>
    /// Returns the active subscribers of one firm, each with a computed Bakiye. The ID and AboneNo
    /// on the argument act as optional filters.
    /// </summary>
    public static List<Abone> GetListAbone(Abone abone)
    {
        List<Abone> collection = new List<Abone>();
        using (DbManager.DbManager dbManager = new DbManager.DbManager())
        {
            // Bakiye is the sum of Toplam minus Odenen over the subscriber's non-deleted
            // movements, with nulls counted as 0; a subscriber with no movements gets 0. Example:
            // movements (Toplam 100, Odenen 40) and (50, 50) give 60 + 0 = 60. An AboneID of 0
            // switches the ID filter off, and the AboneNo filter is switched off by the blank
            // literal the query tests against.
            string komut = @"select *, 
                (Select ISNULL(SUM(ISNULL(Toplam, 0) - ISNULL(Odenen, 0)), 0) from SAboneHareket WHERE AboneID = A.ID and Silindimi=0) AS Bakiye
            from SAbone as A
            where A.FirmaID =@FirmaID and A.Aktifmi=1 AND (@AboneID=0 OR A.ID=@AboneID) AND (@AboneNo='' OR A.AboneNo=@AboneNo)";
            dbManager.DataCommand.Parameters.Add("@FirmaID", SqlDbType.Int).Value = abone.FirmaID;
            dbManager.DataCommand.Parameters.Add("@AboneID", SqlDbType.Int).Value = abone.ID;
            dbManager.DataCommand.Parameters.Add("@AboneNo", SqlDbType.NVarChar).Value = abone.AboneNo;
            SqlDataReader reader = dbManager.GetDataReader(komut);

            while (reader.Read())
            {
                // One model per row; Bakiye comes from the computed column in the query, not from
                // a column of SAbone.
                Abone model = new Abone
                {
                    ID = Helper.Helper.ToInt32(reader["ID"]),
                    AdSoyad = reader["AdSoyad"].ToString(),
                    Tc = reader["Tc"].ToString(),
                    FirmaID = Helper.Helper.ToInt32(reader["FirmaID"]),
                    AboneNo = reader["AboneNo"].ToString(),
                    SayacNo = reader["SayacNo"].ToString(),
                    Adres = reader["Adres"].ToString(),
                    SuBirimFiyati = Helper.Helper.ToSingle(reader["SuBirimFiyati"]),
                    Bakiye = Helper.Helper.ToSingle(reader["Bakiye"]),
                    Telefon = reader["Telefon"].ToString(),
                    Aktifmi = Helper.Helper.ToBoolean(reader["Aktifmi"])
                };
                collection.Add(model);
            }

            return collection;
        }
    }
    /// <summary>
    /// Reads the pricing settings of one firm through GetDataRow, whose null result the code treats
    /// as no settings found.
    /// </summary>
    public static Ayarlar GetAyarlar(int firmaID)
    {
        // Created up front so the caller always gets an object. When no row is found, every field
        // keeps its initial value, including ID, which SetAyarlar uses as the key of its UPDATE.
        Ayarlar model = new Ayarlar();
        using (DbManager.DbManager dbManager = new DbManager.DbManager())
        {
            string komut = @"SELECT * FROM SAyarlar WHERE FirmaID =@FirmaID";
            dbManager.DataCommand.Parameters.Add("@FirmaID", SqlDbType.Int).Value = firmaID;
            DataRow dr = dbManager.GetDataRow(komut);
            if (dr != null)
            {
                model.FirmaID = Helper.Helper.ToInt32(dr["FirmaID"]);
                model.ID = Helper.Helper.ToInt32(dr["ID"]);
                model.SuBirimFiyati = Helper.Helper.ToSingle(dr["SuBirimFiyati"]);
                model.CopFiyati = Helper.Helper.ToSingle(dr["CopFiyati"]);
                model.SaatFiyati = Helper.Helper.ToSingle(dr["SaatFiyati"]);
                model.DepolamaFiyati = Helper.Helper.ToSingle(dr["DepolamaFiyati"]);
                model.OkumaFiyati = Helper.Helper.ToSingle(dr["OkumaFiyati"]);
                model.DigerGiderler = Helper.Helper.ToSingle(dr["DigerGiderler"]);

            }
            return model;
        }
    }
    /// <summary>
    /// Returns every printer layout header of the firm, each with its detail lines already loaded.
    /// </summary>
    public static List<YaziciAyar> GetYaziciAyarlari(int firmaID)
    {
        List<YaziciAyar> collection = new List<YaziciAyar>();
        using (DbManager.DbManager dbManager = new DbManager.DbManager())
        {
            string komut = @"SELECT * FROM SMobilYaziciAyarlari WHERE FirmaID =@FirmaID";
            dbManager.DataCommand.Parameters.Add("@FirmaID", SqlDbType.Int).Value = firmaID;
            SqlDataReader reader = dbManager.GetDataReader(komut);
            while (reader.Read())
            {
                // YaziciAyarDetayis is filled by calling GetYaziciAyarDetayi with this row's ID
                // while this reader is still open. That call opens its own DbManager, so each
                // header costs one more query; three headers mean four queries in all.
                YaziciAyar model = new YaziciAyar
                {
                    FirmaID = Helper.Helper.ToInt32(reader["FirmaID"]),
                    ID = Helper.Helper.ToInt32(reader["ID"]),
                    CiktiAdi = reader["CiktiAdi"].ToString(),
                    SayfaTipi = reader["SayfaTipi"].ToString(),
                    AltBosluk = Helper.Helper.ToInt32(reader["AltBosluk"]),
                    SagBosluk = Helper.Helper.ToInt32(reader["SagBosluk"]),
                    SolBosluk = Helper.Helper.ToInt32(reader["SolBosluk"]),
                    UstBosluk = Helper.Helper.ToInt32(reader["UstBosluk"]),
                    YaziciAyarDetayis = GetYaziciAyarDetayi(Helper.Helper.ToInt32(reader["ID"]))
                };
                collection.Add(model);
            }

            return collection;
        }
    }
    /// <summary>
    /// Loads the detail lines of one layout by AyarID. An ID with no rows gives an empty list,
    /// never null.
    /// </summary>
    public static List<YaziciAyarDetayi> GetYaziciAyarDetayi(int ayarID)
    {
        List<YaziciAyarDetayi> collection = new List<YaziciAyarDetayi>();
        using (DbManager.DbManager dbManager = new DbManager.DbManager())
        {
            string komut = @"SELECT * FROM SMobilYaziciAyarDetay WHERE AyarID =@AyarID";
            dbManager.DataCommand.Parameters.Add("@AyarID", SqlDbType.Int).Value = ayarID;
            SqlDataReader reader = dbManager.GetDataReader(komut);
            while (reader.Read())
            {
                YaziciAyarDetayi model = new YaziciAyarDetayi
                {
                    FirmaID = Helper.Helper.ToInt32(reader["FirmaID"]),
                    ID = Helper.Helper.ToInt32(reader["ID"]),
                    AyarAdi = reader["AyarAdi"].ToString(),
                    AyarID = Helper.Helper.ToInt32(reader["AyarID"]),
                    AyarBaslik = reader["AyarBaslik"].ToString(),
                    Baslangic = Helper.Helper.ToInt32(reader["Baslangic"]),
                    SatirNumarasi = Helper.Helper.ToInt32(reader["SatirNumarasi"]),
                    SutunNumarasi = Helper.Helper.ToInt32(reader["SutunNumarasi"]),
                    Uzunluk = Helper.Helper.ToInt32(reader["Uzunluk"])
                };
                collection.Add(model);
            }

            return collection;
        }
    }
    /// <summary>
    /// Returns the meter readings of the newest non-deleted movement with EntityID 1 for one
    /// subscriber of the firm.
    /// </summary>
    public static AboneHareket GetAboneSayacBilgisi(AboneHareket abone)
    {
        // Returned as is when no row matches, so IlkSayac and SonSayac keep their initial values.
        // The caller can't tell that case from a movement whose readings equal those values.
        AboneHareket model = new AboneHareket();
        using (DbManager.DbManager dbManager = new DbManager.DbManager())
        {
            // TOP 1 with ORDER BY ID DESC picks the movement with the highest ID, so the newest
            // record by ID decides, not KayitTarihi.
            string komut = @"select top 1 * FROM SAboneHareket where FirmaID =@FirmaID and Silindimi=0 AND AboneID=@AboneID AND EntityID=1 ORDER BY ID DESC";
            dbManager.DataCommand.Parameters.Add("@FirmaID", SqlDbType.Int).Value = abone.FirmaID;
            dbManager.DataCommand.Parameters.Add("@AboneID", SqlDbType.Int).Value = abone.AboneID;
            SqlDataReader reader = dbManager.GetDataReader(komut);

            // At most one row comes back, so the loop runs once or not at all.
            while (reader.Read())
            {
                model.IlkSayac = Helper.Helper.ToInt32(reader["IlkSayac"]);
                model.SonSayac = Helper.Helper.ToInt32(reader["SonSayac"]);
            }

            return model;
        }
    }
    /// <summary>
    /// Lists the firm's non-deleted movements from ViewAboneHareket. The view also supplies
    /// AdSoyad, AboneNo and EntityAdi, fields SetAboneHareket never writes.
    /// </summary>
    public static List<AboneHareket> GetListAboneHareket(AboneHareket aboneHareket)
    {
        List<AboneHareket> collection = new List<AboneHareket>();
        using (DbManager.DbManager dbManager = new DbManager.DbManager())
        {
            // AboneID, ID and AboneNo are optional filters in the same way as in GetListAbone,
            // with 0 skipping an ID filter. Results come oldest first by ID.
            string komut = @"SELECT * FROM ViewAboneHareket
            where FirmaID =@FirmaID and Silindimi=0 AND (@AboneID=0 OR AboneID=@AboneID) AND (@ID=0 OR ID=@ID)  AND (@AboneNo='' OR AboneNo=@AboneNo) ORDER by ID ASC";
            dbManager.DataCommand.Parameters.Add("@FirmaID", SqlDbType.Int).Value = aboneHareket.FirmaID;
            dbManager.DataCommand.Parameters.Add("@AboneID", SqlDbType.Int).Value = aboneHareket.AboneID;
            dbManager.DataCommand.Parameters.Add("@ID", SqlDbType.Int).Value = aboneHareket.ID;
            dbManager.DataCommand.Parameters.Add("@AboneNo", SqlDbType.NVarChar).Value = aboneHareket.AboneNo;
            SqlDataReader reader = dbManager.GetDataReader(komut);

            while (reader.Read())
            {
                // KayitTarihi is read here, but GetAboneSayacBilgisi orders by ID, so the two can
                // disagree on which movement is the latest.
                AboneHareket model = new AboneHareket
                {
                    ID = Helper.Helper.ToInt32(reader["ID"]),
                    AboneID = Helper.Helper.ToInt32(reader["AboneID"]),
                    IlkSayac = Helper.Helper.ToInt32(reader["IlkSayac"]),
                    SonSayac = Helper.Helper.ToInt32(reader["SonSayac"]),
                    TuketimMiktari = Helper.Helper.ToInt32(reader["TuketimMiktari"]),
                    TuketimTutari = Helper.Helper.ToSingle(reader["TuketimTutari"]),
                    Toplam = Helper.Helper.ToSingle(reader["Toplam"]),
                    Odenen = Helper.Helper.ToSingle(reader["Odenen"]),
                    EntityID = Helper.Helper.ToInt32(reader["EntityID"]),
                    KullaniciID = Helper.Helper.ToInt32(reader["KullaniciID"]),
                    FirmaID = Helper.Helper.ToInt32(reader["FirmaID"]),
                    FaturaNo = Helper.Helper.ToInt32(reader["FaturaNo"]),
                    KayitTarihi = Helper.Helper.ToDateTime(reader["KayitTarihi"]),
                    AdSoyad = reader["AdSoyad"].ToString(),
                    AboneNo = reader["AboneNo"].ToString(),
                    EntityAdi = reader["EntityAdi"].ToString(),
                };
                collection.Add(model);
            }

            return collection;
        }
    }

    /// <summary>
    /// Runs spAboneHareketleri for one subscriber between BasTar and BitTar and hands back its
    /// result as a DataTable, with no mapping to models.
    /// </summary>
    public static DataTable GetAboneHareket(AboneHareket aboneHareket)
    {
        using (DbManager.DbManager dbManager = new DbManager.DbManager())
        {
            string komut = "spAboneHareketleri";
            dbManager.DataCommand.Parameters.Add("@FirmaID", SqlDbType.Int).Value = aboneHareket.FirmaID;
            dbManager.DataCommand.Parameters.Add("@AboneID", SqlDbType.Int).Value = aboneHareket.AboneID;
            // SqlDbType.Date carries only the date part, so any time of day on BasTar or BitTar is
            // dropped before the procedure sees it.
            dbManager.DataCommand.Parameters.Add("@BasTar", SqlDbType.Date).Value = aboneHareket.BasTar;
            dbManager.DataCommand.Parameters.Add("@BitTar", SqlDbType.Date).Value = aboneHareket.BitTar;
            // CommandType.StoredProcedure makes komut a procedure name rather than SQL text.
            return dbManager.GetDataTable(komut, CommandType.StoredProcedure);
        }
    }

    /// <summary>
    /// Returns the firm row with the given ID, or null when there is none.
    /// </summary>
    public static Firma GetFirma(int firmaID)
    {
        Firma model = null;
        using (DbManager.DbManager dbManager = new DbManager.DbManager())
        {
            string komut = "select * from SFirma where ID=@FirmaID";
            dbManager.DataCommand.Parameters.Add("@FirmaID", SqlDbType.Int).Value = firmaID;
            SqlDataReader reader = dbManager.GetDataReader(komut);
            while (reader.Read())
            {
                model = new Firma
                {
                    ID = Helper.Helper.ToInt32(reader["ID"]),
                    Adi = reader["Adi"].ToString(),
                    Unvani = reader["Unvani"].ToString(),
                    Adres = reader["Adres"].ToString(),
                    Telefon = reader["Telefon"].ToString(),
                    Aktifmi = Helper.Helper.ToBoolean(reader["Aktifmi"]),
                };
            }
            return model;
        }
    }

    /// <summary>
    /// Updates the name, title, phone and address of a firm by ID. Aktifmi is left as it is, and
    /// the result of RunCommand is not checked.
    /// </summary>
    public static void SetFirma(Firma firma)
    {
        using (DbManager.DbManager dbManager = new DbManager.DbManager())
        {
            string komut = @"UPDATE [dbo].[SFirma]
                                  SET [Adi] = @Adi
                                     ,[Unvani] =@Unvani
                                     ,[Telefon] =@Telefon
                                     ,[Adres] =@Adres
                                WHERE ID=@ID";

            dbManager.DataCommand.Parameters.Add("@ID", SqlDbType.Int).Value = firma.ID;
            dbManager.DataCommand.Parameters.Add("@Adi", SqlDbType.NVarChar).Value = firma.Adi;
            dbManager.DataCommand.Parameters.Add("@Unvani", SqlDbType.NVarChar).Value = firma.Unvani;
            dbManager.DataCommand.Parameters.Add("@Telefon", SqlDbType.NVarChar).Value = firma.Telefon;
            dbManager.DataCommand.Parameters.Add("@Adres", SqlDbType.NVarChar).Value = firma.Adres;
            dbManager.RunCommand(komut);
        }
    }

    /// <summary>
    /// Writes the six prices back to the SAyarlar row whose ID matches. FirmaID is neither changed
    /// nor used as the key.
    /// </summary>
    public static void SetAyarlar(Ayarlar ayarlar)
    {
        using (DbManager.DbManager dbManager = new DbManager.DbManager())
        {
            string komut = @"UPDATE [dbo].[SAyarlar]
                                   SET [SuBirimFiyati] =@SuBirimFiyati
                                      ,[CopFiyati] =@CopFiyati
                                      ,[SaatFiyati] = @SaatFiyati
                                      ,[DepolamaFiyati] = @DepolamaFiyati
                                      ,[OkumaFiyati] =@OkumaFiyati
                                      ,[DigerGiderler] =@DigerGiderler WHERE ID=@ID";

            dbManager.DataCommand.Parameters.Add("@ID", SqlDbType.Int).Value = ayarlar.ID;
            // Float parameters, filled from the model fields that GetAyarlar reads through
            // ToSingle.
            dbManager.DataCommand.Parameters.Add("@SuBirimFiyati", SqlDbType.Float).Value = ayarlar.SuBirimFiyati;
            dbManager.DataCommand.Parameters.Add("@CopFiyati", SqlDbType.Float).Value = ayarlar.CopFiyati;
            dbManager.DataCommand.Parameters.Add("@SaatFiyati", SqlDbType.Float).Value = ayarlar.SaatFiyati;
            dbManager.DataCommand.Parameters.Add("@DepolamaFiyati", SqlDbType.Float).Value = ayarlar.DepolamaFiyati;
            dbManager.DataCommand.Parameters.Add("@OkumaFiyati", SqlDbType.Float).Value = ayarlar.OkumaFiyati;
            dbManager.DataCommand.Parameters.Add("@DigerGiderler", SqlDbType.Float).Value = ayarlar.DigerGiderler;
            dbManager.RunCommand(komut);
        }
    }

    /// <summary>
    /// Inserts a new subscriber when ID is 0 or below and otherwise updates the row with that ID.
    /// It returns whether RunCommand's result is above zero.
    /// </summary>
    public static bool SetAbone(Abone abone)
    {
        using (DbManager.DbManager dbManager = new DbManager.DbManager())
        {
            string komut = @"INSERT INTO [dbo].[SAbone]
                                            ([AdSoyad]
                                            ,[AboneNo]
                                            ,[SayacNo]
                                            ,[Telefon]
                                            ,[Tc]
                                            ,[SuBirimFiyati]
                                            ,[Adres]
                                            ,[FirmaID]
                                            ,[Aktifmi])
                                      VALUES(@AdSoyad,@AboneNo,@SayacNo,@Telefon,@Tc,@SuBirimFiyati,@Adres,@FirmaID,@Aktifmi)";

            // The choice rests only on ID. A subscriber read through GetListAbone carries a
            // positive ID and is updated; a new one left at 0 is inserted. An ID that matches no
            // row leaves the UPDATE with nothing to change.
            if (abone.ID > 0)
                komut = @"UPDATE [dbo].[SAbone]
                            SET [AdSoyad] = @AdSoyad,[AboneNo] =@AboneNo,[SayacNo]=@SayacNo,[Telefon] =@Telefon,[Tc] =@Tc,[SuBirimFiyati]=@SuBirimFiyati,[Adres] =@Adres,[FirmaID] =@FirmaID,[Aktifmi] =@Aktifmi WHERE ID=@ID";


            // @ID is added for both texts. The INSERT never refers to it, so one parameter list
            // serves both branches.
            dbManager.DataCommand.Parameters.Add("@ID", SqlDbType.Int).Value = abone.ID;
            dbManager.DataCommand.Parameters.Add("@AdSoyad", SqlDbType.NVarChar).Value = abone.AdSoyad;
            dbManager.DataCommand.Parameters.Add("@AboneNo", SqlDbType.NVarChar).Value = abone.AboneNo;
            dbManager.DataCommand.Parameters.Add("@SayacNo", SqlDbType.NVarChar).Value = abone.SayacNo;
            dbManager.DataCommand.Parameters.Add("@Telefon", SqlDbType.NVarChar).Value = abone.Telefon;
            dbManager.DataCommand.Parameters.Add("@Tc", SqlDbType.NVarChar).Value = abone.Tc;
            // Sent as Money, while GetListAbone reads the same column back through ToSingle.
            dbManager.DataCommand.Parameters.Add("@SuBirimFiyati", SqlDbType.Money).Value = abone.SuBirimFiyati;
            dbManager.DataCommand.Parameters.Add("@Adres", SqlDbType.NVarChar).Value = abone.Adres;
            dbManager.DataCommand.Parameters.Add("@Aktifmi", SqlDbType.Bit).Value = abone.Aktifmi;
            dbManager.DataCommand.Parameters.Add("@FirmaID", SqlDbType.Int).Value = abone.FirmaID;

            // Only RunCommand's result decides the return value. Nothing here catches an error
            // from RunCommand, so it reaches the caller.
            return dbManager.RunCommand(komut) > 0;


        }
    }

    /// <summary>
    /// Applies the same insert-or-update rule as SetAbone, keyed on ID, to one SAboneHareket row,
    /// and returns whether RunCommand's result is above zero.
    /// </summary>
    public static bool SetAboneHareket(AboneHareket aboneHareket)
    {
        using (DbManager.DbManager dbManager = new DbManager.DbManager())
        {
            string komut = @"INSERT INTO [dbo].[SAboneHareket]
                                           ([AboneID]
                                           ,[IlkSayac]
                                           ,[SonSayac]
                                           ,[TuketimMiktari]
                                           ,[TuketimTutari]
                                           ,[Toplam]
                                           ,[Odenen]
                                           ,[EntityID]
                                           ,[FaturaNo]
                                           ,[KullaniciID]
                                           ,[FirmaID]
                                           ,[KayitTarihi]
                                           ,[Silindimi])
                                            VALUES (
                                            @AboneID
                                           ,@IlkSayac
                                           ,@SonSayac
                                           ,@TuketimMiktari
                                           ,@TuketimTutari
                                           ,@Toplam
                                           ,@Odenen
                                           ,@EntityID
                                           ,@FaturaNo
                                           ,@KullaniciID
                                           ,@FirmaID
                                           ,@KayitTarihi
                                           ,@Silindimi)";

            // The UPDATE replaces every column, including Silindimi. Setting it to true removes
            // the movement from GetListAbone's Bakiye, GetAboneSayacBilgisi and
            // GetListAboneHareket, all of which skip such rows.
            if (aboneHareket.ID > 0)
                komut = @"UPDATE [dbo].[SAboneHareket]
                                               SET [AboneID] = @AboneID
                                                  ,[IlkSayac] = @IlkSayac
                                                  ,[SonSayac] = @SonSayac
                                                  ,[TuketimMiktari] =@TuketimMiktari
                                                  ,[TuketimTutari] =@TuketimTutari
                                                  ,[Toplam] = @Toplam
                                                  ,[Odenen] = @Odenen
                                                  ,[EntityID] = @EntityID
                                                  ,[FaturaNo] = @FaturaNo
                                                  ,[KullaniciID] = @KullaniciID
                                                  ,[FirmaID] = @FirmaID
                                                  ,[KayitTarihi] = @KayitTarihi
                                                  ,[Silindimi] = @Silindimi WHERE ID=@ID";


            dbManager.DataCommand.Parameters.Add("@ID", SqlDbType.Int).Value = aboneHareket.ID;
            dbManager.DataCommand.Parameters.Add("@AboneID", SqlDbType.Int).Value = aboneHareket.AboneID;
            dbManager.DataCommand.Parameters.Add("@IlkSayac", SqlDbType.Int).Value = aboneHareket.IlkSayac;
            dbManager.DataCommand.Parameters.Add("@SonSayac", SqlDbType.Int).Value = aboneHareket.SonSayac;
            dbManager.DataCommand.Parameters.Add("@TuketimMiktari", SqlDbType.Int).Value = aboneHareket.TuketimMiktari;
            dbManager.DataCommand.Parameters.Add("@TuketimTutari", SqlDbType.Money).Value = aboneHareket.TuketimTutari;
            dbManager.DataCommand.Parameters.Add("@Toplam", SqlDbType.Money).Value = aboneHareket.Toplam;
            dbManager.DataCommand.Parameters.Add("@Odenen", SqlDbType.Money).Value = aboneHareket.Odenen;
            dbManager.DataCommand.Parameters.Add("@EntityID", SqlDbType.Int).Value = aboneHareket.EntityID;
            dbManager.DataCommand.Parameters.Add("@FaturaNo", SqlDbType.Int).Value = aboneHareket.FaturaNo;
            dbManager.DataCommand.Parameters.Add("@KullaniciID", SqlDbType.Int).Value = aboneHareket.KullaniciID;
            dbManager.DataCommand.Parameters.Add("@FirmaID", SqlDbType.Int).Value = aboneHareket.FirmaID;
            // KayitTarihi goes as DateTime, so unlike GetAboneHareket's date range it keeps the
            // time of day.
            dbManager.DataCommand.Parameters.Add("@KayitTarihi", SqlDbType.DateTime).Value = aboneHareket.KayitTarihi;
            dbManager.DataCommand.Parameters.Add("@Silindimi", SqlDbType.Bit).Value = aboneHareket.Silindimi;

            return dbManager.RunCommand(komut) > 0;
        }
    }

    /// <summary>
    /// Saves a printer layout and its detail lines in one call to spAddYaziciAyar, passing the
    /// lines as a table.
    /// </summary>
    public static void SetYaziciAyar(YaziciAyar yaziciAyar)
    {
        using (DbManager.DbManager dbManager = new DbManager.DbManager())
        {
            // The DataTable is disposed with this using block once the call returns.
            using (DataTable dt = new DataTable())
            {
                string komut = "spAddYaziciAyar";

                // Columns are added in the order the object arrays below fill them, so adding,
                // removing or reordering one needs the same change in the array. The table has to
                // match what the procedure takes as @TypeYaziciAyarDetay.
                dt.Columns.Add("AyarID", typeof(int));
                dt.Columns.Add("FirmaID", typeof(int));
                dt.Columns.Add("AyarAdi", typeof(string));
                dt.Columns.Add("AyarBaslik", typeof(string));
                dt.Columns.Add("Baslangic", typeof(int));
                dt.Columns.Add("Uzunluk", typeof(int));
                dt.Columns.Add("SatirNumarasi", typeof(int));
                dt.Columns.Add("SutunNumarasi", typeof(int));

                // YaziciAyarDetayis must not be null, since foreach would throw. An empty list
                // sends a table with no rows.
                foreach (var item in yaziciAyar.YaziciAyarDetayis)
                {
                    dt.Rows.Add(new object[]
                    {
                        item.AyarID,
                        item.FirmaID,
                        item.AyarAdi,
                        item.AyarBaslik,
                        item.Baslangic,
                        item.Uzunluk,
                        item.SatirNumarasi,
                        item.SutunNumarasi
                    });
                }

                // Header values go as single parameters and the detail lines as
                // @TypeYaziciAyarDetay. SqlParameter sends a DataTable value as a table-valued
                // parameter.
                SqlParameter[] prm = new SqlParameter[]
                {
                    new SqlParameter("@ID",yaziciAyar.ID),
                    new SqlParameter("@FirmaID",yaziciAyar.FirmaID),
                    new SqlParameter("@CiktiAdi",yaziciAyar.CiktiAdi),
                    new SqlParameter("@SayfaTipi",yaziciAyar.SayfaTipi),
                    new SqlParameter("@SolBosluk",yaziciAyar.SolBosluk),
                    new SqlParameter("@SagBosluk",yaziciAyar.SagBosluk),
                    new SqlParameter("@UstBosluk",yaziciAyar.UstBosluk),
                    new SqlParameter("@AltBosluk",yaziciAyar.AltBosluk),
                    new SqlParameter("@TypeYaziciAyarDetay",dt),
                };

                // Whatever GetDataCell returns is discarded, so the caller gets no result back,
                // not even the layout's ID.
                dbManager.GetDataCell(komut, prm);
            }
        }
    }
}
