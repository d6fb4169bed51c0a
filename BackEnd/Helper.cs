using System;

namespace Helper
{
    /// <summary>
    /// Converts the column values that the data layer reads; DBNull gives the type's default.
    /// </summary>
    public static class Helper
    {
        public static int ToInt32(object deger)
        {
            return deger == null || deger == DBNull.Value ? 0 : Convert.ToInt32(deger);
        }

        public static float ToSingle(object deger)
        {
            return deger == null || deger == DBNull.Value ? 0 : Convert.ToSingle(deger);
        }

        public static bool ToBoolean(object deger)
        {
            return deger != null && deger != DBNull.Value && Convert.ToBoolean(deger);
        }

        public static DateTime ToDateTime(object deger)
        {
            return deger == null || deger == DBNull.Value ? DateTime.MinValue : Convert.ToDateTime(deger);
        }
    }
}
