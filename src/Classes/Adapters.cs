/*
 * Reads and writes tables in the PostgreSQL schema named current over the one Npgsql connection
 * taken from ClsConnection.conn, and is reached through the lazily built Instance. Most queries
 * bind their values through Par and run through four private helpers that all build their commands
 * with BuildCommand; others call inherited helpers such as getTable, GetOneValue, funInsert and
 * funUpdate. Saving a document writes one header row to chungtu and one row per kept detail line
 * to pshdxn. Separate calls raise or lower the tamxuat, xuat and toncuoi columns of pstonkho rows
 * matched on mahh, giavat, giaxuat, handung and either khocp or madv. Most public write methods
 * begin a transaction, pass it to a private worker as the last argument, then commit, or roll back
 * and rethrow.
 */
using System;
using System.Data;
using Npgsql;
using System.Collections;
using LibraryApp;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;
using MessageBoxAdv;

namespace Treat.MR.Classes
{
    /// <summary>
    /// Derives from PgFunctions and relies on its bsConn connection, strSchema prefix and generic
    /// query helpers; every method here runs on that single connection, so only one transaction can
    /// be open at a time and the public write methods must not be called from inside one another.
    /// </summary>
    public class Adapters : PgFunctions
    {
        /// <summary>
        /// Only updateCauHinh uses this field: it begins, commits or rolls back, and disposes the
        /// transaction in one call. Every other write method keeps its transaction in a local
        /// variable.
        /// </summary>
        private NpgsqlTransaction trans;
        #region Public FUNC & PROC
        /// <summary>
        /// Backing store for Instance. It stays null until the first read of Instance.
        /// </summary>
        private static Adapters instance;

        /// <summary>
        /// The first get builds an Adapters, which captures the connection at that moment, and
        /// later gets return the same object. The constructor is public, so code can also create
        /// separate instances, each taking the connection held by ClsConnection.conn when it is
        /// built.
        /// </summary>
        public static Adapters Instance
        {
            get
            {
                if (instance == null)
                    instance = new Adapters();
                return Adapters.instance;
            }
            private set
            {
                Adapters.instance = value;
            }
        }
        #endregion
        #region Private FUNC & PROC
        /// <summary>
        /// Wraps a value in a named parameter and turns a C# null into DBNull.Value, so the server
        /// receives SQL NULL and not an unset parameter. Most callers also apply ?? "" to string
        /// arguments first, so those arrive as empty text, which is what the COALESCE(col,'')
        /// filters compare against.
        /// </summary>
        private static NpgsqlParameter Par(string pName, object pValue)
        {
            return new NpgsqlParameter(pName, pValue ?? DBNull.Value);
        }

        /// <summary>
        /// Every command from the Params helpers is built here: bound to bsConn, joined to pTrans
        /// when one is given, and loaded with all parameters in order. The SQL names its
        /// placeholders (for example :mabn), and each parameter must carry the same name to bind.
        /// </summary>
        private NpgsqlCommand BuildCommand(string pSQL, NpgsqlTransaction pTrans, NpgsqlParameter[] pParams)
        {
            NpgsqlCommand cmd = new NpgsqlCommand(pSQL, this.bsConn);
            if (pTrans != null)
                cmd.Transaction = pTrans;
            foreach (NpgsqlParameter par in pParams)
                cmd.Parameters.Add(par);
            return cmd;
        }

        /// <summary>
        /// Runs a query and returns all rows in a new DataTable. The command and adapter are
        /// disposed when the block ends, but the filled table stays usable. When nothing matches,
        /// the table comes back with no rows rather than as null.
        /// </summary>
        private DataTable GetTableParams(string pSQL, NpgsqlTransaction pTrans, params NpgsqlParameter[] pParams)
        {
            DataTable dt = new DataTable();
            using (NpgsqlCommand cmd = BuildCommand(pSQL, pTrans, pParams))
            using (NpgsqlDataAdapter da = new NpgsqlDataAdapter(cmd))
            {
                // DataAdapter.Fill opens the connection itself if it is closed and closes it again
                // afterwards, so this works whether or not bsConn is already open.
                da.Fill(dt);
            }
            return dt;
        }

        /// <summary>
        /// Turns the first result row into a Hashtable keyed by column name. Later rows are
        /// ignored, and SQL NULL values are stored as DBNull.Value. When nothing matches, it
        /// returns an empty Hashtable and never null, so callers test Count rather than null.
        /// </summary>
        private Hashtable GetOneRowParams(string pSQL, NpgsqlTransaction pTrans, params NpgsqlParameter[] pParams)
        {
            Hashtable hasRow = new Hashtable();
            DataTable dt = GetTableParams(pSQL, pTrans, pParams);
            if (dt.Rows.Count > 0)
            {
                foreach (DataColumn col in dt.Columns)
                    hasRow[col.ColumnName] = dt.Rows[0][col];
            }
            return hasRow;
        }

        /// <summary>
        /// Returns the first column of the first row through ExecuteScalar. That is null when no
        /// row matches and DBNull.Value when the value is SQL NULL, and callers such as
        /// getHangHoaTonCuoi handle both cases.
        /// </summary>
        private object GetOneValueParams(string pSQL, NpgsqlTransaction pTrans, params NpgsqlParameter[] pParams)
        {
            using (NpgsqlCommand cmd = BuildCommand(pSQL, pTrans, pParams))
            {
                return cmd.ExecuteScalar();
            }
        }

        /// <summary>
        /// Runs a statement and discards the affected-row count, so an UPDATE whose WHERE matches
        /// nothing finishes silently without an error.
        /// </summary>
        private void ExecuteParams(string pSQL, NpgsqlTransaction pTrans, params NpgsqlParameter[] pParams)
        {
            using (NpgsqlCommand cmd = BuildCommand(pSQL, pTrans, pParams))
            {
                cmd.ExecuteNonQuery();
            }
        }
        #endregion
        #region Private Struct

        #endregion
        #region Private Class



        #endregion
        #region Khai bao bien
        /// <summary>
        /// Number of decimal places used by Math.Round on unit prices in AddHangHoaSoNgayUong. The
        /// class never assigns it after this, so prices round to whole units: with AwayFromZero,
        /// 1234.5 becomes 1235 and 1234.4 becomes 1234.
        /// </summary>
        private int isole = 0;

        #endregion

        #region Ham khoi tao

        /// <summary>
        /// Hàm khởi tạo
        /// </summary>

        public Adapters()
            : base()
        {
            // Reads ClsConnection.conn once at construction; if that field is reassigned later, an
            // instance that already exists keeps the connection it took.
            this.bsConn = ClsConnection.conn;
        }
        #endregion
        #region DB Business
        /// <summary>
        /// Lấy datetime từ Data Server
        /// </summary>
        /// <returns></returns>
        public object getDateServer()
        {
            // LOCALTIMESTAMP is the server's current time without time zone. setDaIn stores this
            // value as ngayin, so the print time comes from the database clock and not from the
            // workstation.
            string strSQL = "SELECT LOCALTIMESTAMP";
            return this.GetOneValue(strSQL);
        }

        /// <summary>
        /// Lấy danh sách bệnh nhân trong bảng bnnoitru
        /// </summary>
        /// <returns></returns>
        public DataTable getDSBenhNhan()
        {
            // Lists every bnnoitru row with name, birth date, unit and record-type labels. The
            // LEFT JOINs keep a bnnoitru row even when its patient, unit or record type has no
            // match, leaving those columns NULL.
            DataTable dtData = new DataTable();
            string strSQL = "";
            try
            {
                strSQL = "";
                strSQL += " SELECT nt.mabn, nt.maba, nt.makb, bn.holot, bn.ten, bn.ngaysinh::date, nt.ngayvv, nt.ngayrv, ";
                strSQL += " \tnt.thangkt, nt.namkt, nt.thangrv, nt.namrv, ";
                // CASE tests only for 0: any other gioitinh value, including NULL, falls to the
                // ELSE label.
                strSQL += " \tCASE WHEN bn.gioitinh = 0 THEN 'Nữ ' ELSE 'Nam' END as gioitinh, ";
                strSQL += "     nt.namsinh, nt.madv, dv.tendv, nt.mahsba, hs.tenhsba ";
                strSQL += "                 FROM current.bnnoitru nt ";
                strSQL += "     LEFT JOIN current.dmbenhnhan bn ON nt.mabn = bn.mabn ";
                strSQL += "     LEFT JOIN current.dmdonvi dv ON nt.madv = dv.madv ";
                strSQL += "     LEFT JOIN current.dmhsba hs ON nt.mahsba = hs.mahsba ";
                // DESC applies only to namkt; maba and thangkt sort ascending. Rows therefore
                // group by maba, then by ascending thangkt, and within one thangkt the later namkt
                // comes first.
                strSQL += " ORDER BY nt.maba, nt.thangkt, nt.namkt DESC ";
                dtData = this.getTable(strSQL);
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return dtData;
        }

        /// <summary>
        /// Lấy ngày bắt đầu và ngày kết thúc trong table ThangKT
        /// </summary>
        /// <param name="pthangkt">Tháng kết toán</param>
        /// <param name="pnamkt">Năm kết toán</param>
        /// <returns></returns>
        public Hashtable getNgayBD_NgayKT(string pthangkt, string pnamkt)
        {
            // Reads the period bounds for one thangkt/namkt pair. ngaybd is moved forward one
            // second and ngaykt forward 23 hours 59 minutes, so a midnight ngaybd becomes 00:00:01
            // and a midnight ngaykt becomes 23:59:00 on the same day. Both arguments bind as text,
            // and an unknown pair gives an empty Hashtable.
            string strSQL = "";
            try
            {
                strSQL = "";
                strSQL += " SELECT thangkt, namkt, ngaybd + '1 second'::INTERVAL as ngaybd, ";
                strSQL += " ngaykt + ' 23 hours 59 minute'::INTERVAL as ngaykt ";
                strSQL += " FROM current.thangkt ";
                strSQL += " WHERE thangkt = :thangkt ";
                strSQL += "     AND namkt = :namkt ";
            }
            catch (Exception ex)
            {
                throw ex;
            }

            // A null month or year is sent as empty text, which matches no row unless the table
            // holds empty values.
            return this.GetOneRowParams(strSQL, null, Par("thangkt", pthangkt ?? ""), Par("namkt", pnamkt ?? ""));
        }

        /// <summary>
        /// Lấy thông tin bệnh nhân trong bảng bnnoitru và psdangky
        /// </summary>
        /// <param name="MaBN">Mã bệnh nhân</param>
        /// <param name="MaBA">Mã ba</param>
        /// <param name="MaKB">Mã kb</param>
        /// <returns></returns>
        public Hashtable getBenhNhan(string pMaBN, string pMaBA, string pMaKB)
        {
            // Returns one Hashtable describing the bnnoitru stay identified by all three keys,
            // joined with the patient record and with the psdangky row that shares the same mabn,
            // maba and makb.
            Hashtable hasRow = new Hashtable();
            string strSQL = "";
            try
            {

                strSQL = @" ";
                // In PostgreSQL, || with a NULL operand yields NULL, so hoten is NULL when either
                // holot or ten is missing.
                strSQL += @" SELECT nt.mabn, nt.maba, nt.makb, bn.holot || ' ' || bn.ten as hoten, ";
                strSQL += @"     bn.ngaysinh, CASE WHEN bn.gioitinh = 0 THEN 'Nữ ' ELSE 'Nam' END as gioitinh, bn.diachi, ";
                // tuoi joins the age number with a unit label chosen by dvttuoi: 1 gives the bare
                // number, 2 and 3 append two different labels, and any other value, NULL included,
                // gives the bare number. For example tuoi 7 with dvttuoi 2 becomes "7 " followed
                // by that label.
                strSQL += @"     nt.ravien, nt.madv, CASE WHEN dk.dvttuoi = 1 THEN dk.tuoi || '' ";
                strSQL += @"                              WHEN dk.dvttuoi = 2 THEN dk.tuoi || ' ' || 'tháng '";
                strSQL += @"                              WHEN dk.dvttuoi = 3 THEN dk.tuoi || ' ' || 'ngày ' ELSE";
                strSQL += @"                                   dk.tuoi || '' END as tuoi,";
                // tuoi2 holds the raw number and the second CASE returns the label alone, so
                // callers can lay out the number and its unit separately.
                strSQL += @"     dk.tuoi as tuoi2, CASE WHEN dk.dvttuoi = 1 THEN ' ' ";
                strSQL += @"                              WHEN dk.dvttuoi = 2 THEN 'tháng '";
                strSQL += @"                              WHEN dk.dvttuoi = 3 THEN 'ngày ' ELSE";
                strSQL += @"                                   ' ' END as dvttuoi";
                strSQL += @" FROM current.bnnoitru as nt ";
                strSQL += @"      LEFT JOIN current.dmbenhnhan as bn ON nt.mabn = bn.mabn ";
                strSQL += @"     LEFT JOIN current.psdangky as dk ON nt.mabn = dk.mabn AND nt.maba = dk.maba AND nt.makb = dk.makb ";
                strSQL += @" WHERE nt.mabn = :mabn ";
                strSQL += @"     AND nt.maba = :maba";
                strSQL += @"     AND nt.makb = :makb";
                strSQL += @" ";
                // Null keys become empty text, which normally finds nothing and leaves the
                // Hashtable empty.
                hasRow = this.GetOneRowParams(strSQL, null, Par("mabn", pMaBN ?? ""), Par("maba", pMaBA ?? ""), Par("makb", pMaKB ?? ""));
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return hasRow;
        }

        /// <summary>
        /// load thong tin chan doan
        /// </summary>
        /// <param name="MaBN"></param>
        /// <param name="MaBA"></param>
        /// <param name="pNgayGio"></param>
        /// <returns></returns>
        public Hashtable getDienBien(string pMaBN, string pMaBA, DateTime pNgayGio)
        {
            // Finds the latest qtdieutri row for one patient and record on a given calendar day
            // and returns its staff name and diagnosis fields, or an empty Hashtable when that day
            // has no row.
            Hashtable hasRow = new Hashtable();
            // Only the date part of pNgayGio is used; its time of day does not affect which rows
            // match.
            string strDateTime = DateToString(pNgayGio);
            string strSQL = "";
            try
            {

                strSQL = @" ";
                strSQL += @" SELECT mabn, maba, dt.manv, nv.holot || ' ' || nv.ten as tennv, maicd, kqcdoan, maicdp, kqcdoanp ";
                strSQL += @" FROM current.qtdieutri as dt ";
                strSQL += @"      LEFT JOIN current.dmnhanvien nv ON dt.manv = nv.manv ";
                strSQL += @" WHERE mabn = :mabn";
                strSQL += @"     AND maba = :maba";
                // The day string from DateToString is written into the SQL as a literal and cast
                // to date, while mabn and maba are bound as parameters. Both sides are compared as
                // dates, so any time on that day matches.
                strSQL += @"     AND ngaygio::date = '" + strDateTime + @"'::date ";
                // Descending ngaygio together with LIMIT 1 picks the last entry of the day when
                // several exist.
                strSQL += @" ORDER BY ngaygio DESC";
                strSQL += @" LIMIT 1";
                strSQL += @" ";
                hasRow = this.GetOneRowParams(strSQL, null, Par("mabn", pMaBN ?? ""), Par("maba", pMaBA ?? ""));
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return hasRow;
        }


        /// <summary>
        /// chuyen doi ngay thanh chuoi
        /// ngay chuyen thanh chuoi dang "1970-06-09", giai quyet vu bi loi ngay khi chuyen sang chuoi
        /// </summary>
        /// <param name="pDate"></param>
        /// <returns></returns>
        private string DateToString(DateTime pDate)
        {
            // Builds year-month-day text from the numeric parts instead of DateTime.ToString, so
            // the result does not depend on the thread's culture. For month 3 and day 7 it yields
            // "-03-07" after the year, because month and day are padded to two digits and the year
            // is not padded.
            string strReturn = "";
            try
            {
                strReturn = pDate.Year.ToString() + @"-" + pDate.Month.ToString().PadLeft(2, '0') + @"-" + pDate.Day.ToString().PadLeft(2, '0');
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return strReturn;
        }

        /// <summary>
        /// Lấy một giá trị trong bảng dữ liệu
        /// </summary>
        /// <param name="pSQL"></param>
        /// <returns></returns>
        public Object GetTen(string pSQL)
        {
            // Runs whatever SQL the caller passes and returns the first column of the first row,
            // or null when no row comes back.
            return this.GetOneValue(pSQL);
        }

        /// <summary>
        /// Lấy kho cấp phát theo đối tượng thuốc
        /// </summary>
        /// <param name="pmadt"></param>
        /// <returns></returns>
        public Hashtable getKhoCP(string pmadt)
        {
            // Returns the first dmkhocp row whose khocp is linked to madt in dmdoituongkhocp with
            // noitru NULL or 0. With several linked rows and no ORDER BY, which one is returned is
            // not fixed.
            Hashtable hasRow = new Hashtable();
            string strSQL = "";
            try
            {
                strSQL = " SELECT khocp, khocpc, diengiai ";
                strSQL += " FROM current.dmkhocp ";
                strSQL += " WHERE khocp IN (SELECT khocp FROM current.dmdoituongkhocp WHERE madt = :madt AND COALESCE(noitru,0) = 0) ";
                hasRow = this.GetOneRowParams(strSQL, null, Par("madt", pmadt ?? ""));
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return hasRow;
        }

        /// <summary>
        /// Lấy giá trị lớn nhất trong bảng capsoct
        /// </summary>
        /// <param name="pThangKT"></param>
        /// <param name="pNamKT"></param>
        /// <param name="pLoaiXN"></param>
        /// <param name="pTenMay"></param>
        /// <returns></returns>
        public object getMaxHD(string pThangKT, string pNamKT, string pLoaiXN, string pTenMay)
        {
            // Returns the next stt for a capsoct key, computed as the stored maximum plus one.
            // When the maximum read is 0, it first inserts a key row with stt 0. Example: a stored
            // maximum of 41 returns 42 with no insert; a key with no rows inserts one and returns
            // 1. The returned number is not written back to capsoct.
            object objReturn = new object();
            string strSQL = "";
            string strInsert = "";
            try
            {
                strSQL = "";
                strSQL += " SELECT COALESCE(max(stt),0) as stt ";
                strSQL += " FROM current.capsoct ";
                // Each key column is wrapped in COALESCE(...,''), so a NULL in the table matches
                // an empty argument and a null argument (sent as "") matches a NULL column.
                strSQL += " WHERE COALESCE(loaixn,'') = :loaixn";
                strSQL += " AND COALESCE(tenmay,'') = :tenmay";
                strSQL += " AND COALESCE(thangkt,'') = :thangkt";
                strSQL += " AND COALESCE(namkt,'') = :namkt";
                objReturn = this.GetOneValueParams(strSQL, null, Par("loaixn", pLoaiXN ?? ""), Par("tenmay", pTenMay ?? ""), Par("thangkt", pThangKT ?? ""), Par("namkt", pNamKT ?? ""));

                // Convert.ToInt16 accepts values up to 32767; a larger stored maximum throws
                // OverflowException here.
                if (Convert.ToInt16(objReturn) == 0)
                {
                    strInsert += " INSERT INTO current.capsoct ";
                    strInsert += " ( ";
                    strInsert += "  thangkt, namkt, loaixn, tenmay, stt, maloai ";
                    strInsert += ") ";
                    strInsert += "VALUES( ";
                    strInsert += "  :thangkt, :namkt, :loaixn, :tenmay, 0, 8 ";
                    strInsert += ") ";
                    // The insert binds the same four key values as the SELECT above, so the new
                    // row matches the next call's lookup.
                    NpgsqlCommand cmdInsert = new NpgsqlCommand(strInsert, this.bsConn);
                    cmdInsert.Parameters.AddWithValue("thangkt", pThangKT ?? "");
                    cmdInsert.Parameters.AddWithValue("namkt", pNamKT ?? "");
                    cmdInsert.Parameters.AddWithValue("loaixn", pLoaiXN ?? "");
                    cmdInsert.Parameters.AddWithValue("tenmay", pTenMay ?? "");
                    cmdInsert.ExecuteNonQuery();
                }
                // Converts again from the value read, not from anything inserted, so the result is
                // always the read maximum plus one.
                objReturn = Convert.ToInt16(objReturn) + 1;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return objReturn;
        }

        /// <summary>
        /// Sinh sô hóa đơn tự động
        /// </summary>
        /// <param name="pThangKT"></param>
        /// <param name="pNamKT"></param>
        /// <param name="pTenMay"></param>
        /// <param name="pLoaiXN"></param>
        /// <returns></returns>
        public object GenerateSOHD(string pthangkt, string pnamkt, string ptenmay, string ploaixn)
        {
            try
            {
                // Passes the four arguments and the constant "8" positionally to the stored
                // routine strSchema + "generatesohd". The order must match the routine's parameter
                // list, and the number it produces comes entirely from that routine.
                return base.GetOneValueStore(this.strSchema + "generatesohd", pthangkt, pnamkt, ptenmay, ploaixn, "8");
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Lấy chứng từ chưa xử lí
        /// </summary>
        /// <param name="MaBN"></param>
        /// <param name="MaBA"></param>
        /// <returns></returns>
        public DataTable getChungTu(string pMaBN, string pMaBA, int pNoiTru)
        {
            // Lists distinct chungtu headers for one patient and record that are not flagged xoa
            // and have kyhieu 'TMN', toaxv 2, loaixn 'xbb' in any letter case, and the given
            // noitru. It joins the staff and patient names and orders the result by sohd, then
            // ngayhd.
            string strSQL = "";
            DataTable dtData = new DataTable();
            try
            {
                // The maba argument is compared with chungtu.makh, and pNoiTru is written into the
                // text as an integer while the other values are bound. coalesce(a.noitru,0) makes
                // a NULL noitru count as 0.
                strSQL = @" select distinct a.kyhieu, a.sohd, a.ngayhd, a.ngaylap, a.giolap, a.manv, a.mabn, a.ghichu, a.ghichu as ghichu2,  a.ngayuong, a.taikham, a.thanhtien, a.tienvat, a.thanhtienbhyt, b.holot || ' ' || b.ten as hotennv,  c.holot, c.ten, a.maicd, a.kqcdoan as tenviet,a.maicdp, a.kqcdoanp, chedoan, coalesce(a.thanhtoan, '') as thanhtoan,  sinhhoat, coalesce(a.dain,0) as dain, coalesce(a.tamin,0) as tamin, a.tutruc, a.toatutruc, a.iddienbien,  a.khochan, a.khole, a.madv, a.soctnb, a.ngayth, a.madt, a.taikhoan, coalesce(a.toaxv,0) as toaxv, a.solanin,  coalesce(a.boan,0) as boan, coalesce(a.benhnang,0) as benhnang, coalesce(a.tresot,0) as tresot,  coalesce(a.thobt,0) as thobt, coalesce(a.phancm,0) as phancm, coalesce(a.trekhat,0) as trekhat, coalesce(a.ttchinhtoa,0) as ttchinhtoa  from current.chungtu a  left join current.dmnhanvien b on a.manv = b.manv  left join current.dmbenhnhan c on a.mabn = c.mabn  where a.mabn = :mabn   and a.makh = :maba   and coalesce(a.xoa,0) = 0    and coalesce(a.kyhieu,'') = 'TMN'    and coalesce(a.toaxv,0) = 2    and lower(a.loaixn) = 'xbb'   and coalesce(a.noitru,0) = " + pNoiTru + @" ORDER BY a.sohd, a.ngayhd ";
                dtData = this.GetTableParams(strSQL, null, Par("mabn", pMaBN ?? ""), Par("maba", pMaBA ?? ""));
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dtData;
        }

        /// <summary>
        /// lay danh sach chung tu tra trong ngay
        /// </summary>
        /// <param name="pNgayLV"></param>
        /// <returns></returns>
        public DataTable getChungTuInToa(int pNgayLV)
        {
            // Lists the headers of a single ngayhd day across all patients, using the same
            // TMN/toaxv 2/xbb filters as getChungTu but with noitru fixed at 0. Each header is
            // joined to its bnnoitru stay, staff, object type, patient and psdangky age.
            string strSQL = "";
            DataTable dtData = new DataTable();
            try
            {
                strSQL = "";
                strSQL += " SELECT DISTINCT a.kyhieu, a.sohd, a.ngayhd, a.ngaylap, ";
                strSQL += "  \ta.manv, b.holot || ' ' || b.ten as tennv, ";
                strSQL += "   a.mabn, nt.maba, nt.makb, c.holot || ' ' || c.ten as tenbn, c.ten, c.diachi, ";
                strSQL += "   c.ngaysinh, CASE WHEN c.gioitinh = 0 THEN 'Nữ ' ELSE 'Nam' END as gioitinh, ";
                // Unlike getBenhNhan, an unknown dvttuoi here appends a third label instead of
                // returning the bare number.
                strSQL += "   CASE WHEN dk.dvttuoi = 1 THEN dk.tuoi || '' ";
                strSQL += "        WHEN dk.dvttuoi = 2 THEN dk.tuoi || ' ' || 'tháng' ";
                strSQL += "        WHEN dk.dvttuoi = 3 THEN dk.tuoi || ' ' || 'ngày' ELSE";
                strSQL += "                                   dk.tuoi || ' ' || 'không xác định' END as tuoi, ";
                strSQL += "  \ta.thanhtien, a.tienvat, a.thanhtienbhyt, ";
                strSQL += "   a.maicd, a.kqcdoan , a.maicdp, a.kqcdoanp, ";
                strSQL += "   coalesce(a.dain,0) as dain, a.khochan, a.khole, ";
                strSQL += "   a.madv, coalesce(a.tutruc,'') as tutruc,a.soctnb, a.madt, dt.tendt, a.taikhoan, coalesce(a.ttchinhtoa,0) as ttchinhtoa, a.thangkt, a.namkt, a.ghichu, a.ghichu as ghichu2 ";
                strSQL += " FROM current.chungtu a ";
                // bnnoitru is matched on chungtu.makh = maba, so psdangky below is reached only
                // through that stay; a header without a stay gets NULL age columns.
                strSQL += " \tLEFT join current.bnnoitru nt on a.mabn = nt.mabn AND a.makh = nt.maba ";
                strSQL += " \tLEFT join current.dmnhanvien b on a.manv = b.manv ";
                strSQL += "   LEFT join current.dmdoituong dt on a.madt = dt.madt ";
                strSQL += "   LEFT join current.dmbenhnhan c on a.mabn = c.mabn ";
                strSQL += "   LEFT JOIN current.psdangky as dk ON nt.mabn = dk.mabn AND nt.maba = dk.maba AND nt.makb = dk.makb ";

                strSQL += " WHERE coalesce(a.xoa,0) = 0 ";
                strSQL += "     and coalesce(a.kyhieu,'') = 'TMN' ";
                strSQL += "     and coalesce(a.toaxv,0) = 2 ";
                strSQL += "     and lower(a.loaixn) = 'xbb' ";
                strSQL += "     and coalesce(a.noitru,0) = 0 ";
                // pNgayLV must be an eight-digit year-month-day integer. ngayhd is formatted with
                // to_char 'yyyyMMdd', cast to numeric and compared, so any time on that day
                // matches.
                strSQL += "     and cast(to_char(a.ngayhd, 'yyyyMMdd') as numeric) = " + pNgayLV;
                strSQL += " ORDER BY a.ngayhd, a.sohd ";
                dtData = this.getTable(strSQL);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dtData;
        }

        /// <summary>
        /// Lấy danh sách thuốc theo chứng từ
        /// </summary>
        /// <param name="pSoHD"></param>
        /// <returns></returns>
        public DataTable getThuoc(string pSoHD)
        {
            // Returns every pshdxn column for one sohd in stt order. Unlike getChungTuDetail, rows
            // flagged xoa are not filtered out, and mabn and makh are not checked.
            string strSQL = "";
            DataTable dtData = new DataTable();
            try
            {
                strSQL = "";
                strSQL += " SELECT * FROM current.pshdxn ";
                strSQL += " WHERE sohd = :sohd";
                strSQL += " ORDER BY stt ";
                dtData = this.GetTableParams(strSQL, null, Par("sohd", pSoHD ?? ""));
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dtData;
        }

        /// <summary>
        /// Lấy chi tiết chứng từ
        /// </summary>
        /// <param name="pSoHD"></param>
        /// <param name="pMaBN"></param>
        /// <param name="pMaBA"></param>
        /// <param name="pNoiTru"></param>
        /// <returns></returns>
        public DataTable getChungTuDetail(string pSoHD, string pMaBN, string pMaBA, int pNoiTru, int pNgayLV)
        {
            // Chooses how the item name is built from the maubhyt.tenhh setting. The "0" prefix
            // makes an empty setting parse as 0, and "3" becomes "03", which is 3. A non-numeric
            // setting makes Convert.ToInt16 throw.
            string strSQL = "";
            int bhyttenhh = Convert.ToInt16("0" + ClsThamSo.GetThamSo("maubhyt.tenhh"));
            string sqlTen = "";
            // 0 and 1 give tenhh alone, 3 gives tenhh plus hamluong, and 2 or any other number,
            // for example 12, give tenhc followed by tenhh in brackets. Because || with NULL
            // yields NULL, a missing tenhc or hamluong makes the whole name NULL.
            switch (bhyttenhh)
            {
                case 0:
                case 1:
                    sqlTen = " b.tenhh ";
                    break;
                case 2:
                    sqlTen = " b.tenhc || ' (' || b.tenhh || ') ' ";
                    break;
                case 3:
                    sqlTen = " b.tenhh || ' ' || b.hamluong ";
                    break;
                default:
                    sqlTen = " b.tenhc || ' (' || b.tenhh || ') ' ";
                    break;
            }
            // Both branches build the same query apart from trailing spaces, so an empty pSoHD
            // still filters on sohd = '' and normally returns no rows.
            if (pSoHD != "")
            {
                strSQL += " select a.stt, a.kyhieu,a.sohd,a.ngayhd, a.mahh, a.giavat, a.giaban, a.giabhyt, a.giakc, ";
                strSQL += "     a.handung, a.visa, a.solo, a.cachuong, a.lieu_dung,  a.soluong, a.soluong as theodon , a.sang, a.trua, ";
                // sqlTen is written into the select list as SQL text, so only the fixed
                // expressions from the switch ever reach it.
                strSQL += "     a.chieu, a.toi, a.thanhtien, a.tienvat, a.thanhtienbhyt, " + sqlTen + " as tenhh, b.dvt, a.cachuong, a.iddienbien, ";
                // trangthai and change start as the text '0'. AddHangHoaSoNgayUong later sets them
                // and filters on the text '1', and insertToaThuoc skips rows whose trangthai reads
                // "2".
                strSQL += "            cast(0 as varchar) as trangthai, cast(0 as varchar) as change, coalesce(a.bhyt,0) as bhyt, ";
                strSQL += "     coalesce(a.thuock,0) as thuock, coalesce(c.dongy,0) as dongy, COALESCE(b.maloai,'') as maloai, a.khole , ";
                strSQL += "     a.soluong::text as slchu, a.soluong::text as sltext, COALESCE(b.theodon,'0') as mypham, b.ghichu, coalesce(a.tutruc,'') as tutruc, COALESCE(b.tienich,0) as tienich ";
                strSQL += " from current.pshdxn a ";
                strSQL += "     left outer join current.dmthuoc b on a.mahh = b.mahh ";
                strSQL += "     left outer join current.dmkhocp c on a.khole = c.khocp ";
                strSQL += " where a.sohd = :sohd";
                strSQL += "     and a.mabn = :mabn";
                strSQL += "     and a.makh = :maba";
                strSQL += "     and coalesce(a.xoa,0) = 0 ";
                strSQL += "     and lower(a.loaixn) = 'xbb'";
                // pNoiTru is written into the text as an integer; a NULL noitru counts as 0.
                strSQL += "     and coalesce(a.noitru,0) = " + pNoiTru;
                strSQL += "   order by a.stt ";
            }
            else
            {
                strSQL += " select a.stt, a.kyhieu,a.sohd,a.ngayhd, a.mahh, a.giavat, a.giaban, a.giabhyt, a.giakc, ";
                strSQL += "     a.handung, a.visa, a.solo, a.cachuong, a.lieu_dung,  a.soluong, a.soluong as theodon , a.sang, a.trua, ";
                strSQL += "     a.chieu, a.toi, a.thanhtien, a.tienvat, a.thanhtienbhyt, " + sqlTen + " as tenhh, b.dvt, a.cachuong, a.iddienbien, ";
                strSQL += "            cast(0 as varchar) as trangthai, cast(0 as varchar) as change, coalesce(a.bhyt,0) as bhyt, ";
                strSQL += "     coalesce(a.thuock,0) as thuock, coalesce(c.dongy,0) as dongy, COALESCE(b.maloai,'') as maloai, a.khole , ";
                strSQL += "     a.soluong::text as slchu, a.soluong::text as sltext, COALESCE(b.theodon,'0') as mypham, b.ghichu, coalesce(a.tutruc,'') as tutruc, COALESCE(b.tienich,0) as tienich  ";
                strSQL += " from current.pshdxn a ";
                strSQL += "     left outer join current.dmthuoc b on a.mahh = b.mahh ";
                strSQL += "     left outer join current.dmkhocp c on a.khole = c.khocp ";
                strSQL += " where a.sohd = :sohd";
                strSQL += "     and a.mabn = :mabn";
                strSQL += "     and a.makh = :maba";
                strSQL += "     and coalesce(a.xoa,0) = 0 ";
                strSQL += "     and lower(a.loaixn) = 'xbb'";
                strSQL += "     and coalesce(a.noitru,0) = " + pNoiTru;
                strSQL += "   order by a.stt ";
            }

            // Returns rows of pshdxn joined to dmthuoc and dmkhocp. The LEFT joins keep a line
            // whose item or store code is missing from those tables, with NULL name and dongy
            // taken as 0.
            return this.GetTableParams(strSQL, null, Par("sohd", pSoHD ?? ""), Par("mabn", pMaBN ?? ""), Par("maba", pMaBA ?? ""));
        }

        /// <summary>
        /// Kiem tra co so caphohd trong bang capso khong
        /// </summary>
        /// <param name="pThangKT"></param>
        /// <param name="pNamKT"></param>
        /// <param name="pTenMay"></param>
        /// <param name="pLoaiXN"></param>
        /// <param name="pTrans"></param>
        /// <returns></returns>
        private bool SelectCapsoCT(string pThangKT, string pNamKT, string pTenMay, string pLoaiXN, NpgsqlTransaction pTrans)
        {
            // Tests whether a capsoct row exists for the exact key. Plain equality is used here,
            // so a NULL column in the table never matches, unlike the COALESCE comparison in
            // getMaxHD.
            string strSQL = "select * from current.capsoct a" +
                            "  where a.thangkt = :thangkt" +
                            "  and a.namkt     = :namkt" +
                            "  and a.tenmay    = :tenmay" +
                            "  and a.loaixn    = :loaixn";
            Hashtable hasRow = this.GetOneRowParams(strSQL, pTrans, Par("thangkt", pThangKT ?? ""), Par("namkt", pNamKT ?? ""), Par("tenmay", pTenMay ?? ""), Par("loaixn", pLoaiXN ?? ""));
            if (hasRow != null && hasRow.Count > 0)
                return true;
            return false;
        }

        /// <summary>
        /// Insert toa thuoc.
        /// </summary>
        /// <returns></returns>
        public void insertToaThuoc(string pSTT, object pLoaiToa, string pSoHD, DateTime pNgayHD, DateTime pNgayLap, string pLoaiXN, string pMaBN, string pMaKH, string pMaDT, string pMaNV, string pMaDV, object pNoiTru, string pMaICD
            , string pKQCDoan, string pMaICDP, string pKQCDoanP, object pThanhTien, object pThanhTienVat, object pNgayUong, string pTaiKhoan
            , string pTenMay, string pTenMayWin, string pThangKT, string pNamKT, string pGhiChu, DataTable pDtChiTiet, string pKhoCP, string pKhoCPCha, string pKyHieu, DateTime pGioLap
            , object pToaXuatVien, object pToaCon, string pMaCon, object pThanhTienBHYT
            , string pThanhToan, string pMaPhong, string pMaCLS, string pIDChiDinh
            , string pIDDienBien, string matt)
        {
            // BeginTransaction runs before the try block, so if it fails the exception propagates
            // without a Rollback. The header, all detail lines and the bnnoitru update below
            // either all commit or all roll back together.
            NpgsqlTransaction trans = bsConn.BeginTransaction();

            try
            {

                insertToaThuoc(true, pSTT, pLoaiToa, pSoHD, pNgayHD, pNgayLap, pLoaiXN, pMaBN, pMaKH, pMaDT, pMaNV, pMaDV, pNoiTru, pMaICD,
                     pKQCDoan, pMaICDP, pKQCDoanP, pThanhTien, pThanhTienVat, pNgayUong, pTaiKhoan,
                     pTenMay, pTenMayWin, pThangKT, pNamKT, pGhiChu, pDtChiTiet, pKhoCP, pKhoCPCha, pKyHieu, pGioLap,
                     pToaXuatVien, pToaCon, pMaCon, pThanhTienBHYT, pThanhToan, pMaPhong, pMaCLS, pIDChiDinh, pIDDienBien, matt, trans
                     );
                // Runs after the inserts and in the same transaction: it stamps the bnnoitru row
                // for this mabn and maba (passed as pMaKH) with pNgayLap and the value 1.
                UpdateToaMuaNgoai(pMaBN, pMaKH, pNgayLap, 1, trans);
                trans.Commit();
            }
            catch (Exception ex)
            {
                // Undoes every insert made so far in this call, then rethrows so the caller sees
                // the original error.
                trans.Rollback();
                throw ex;
            }
        }



        /// <summary>
        /// Insert toa thuoc.
        /// </summary>
        /// <returns></returns>
        private void insertToaThuoc(bool pStatus, string pSTT, object pLoaiToa, string pSoHD, DateTime pNgayHD, DateTime pNgayLap, string pLoaiXN, string pMaBN, string pMaKH, string pMaDT, string pMaNV, string pMaDV, object pNoiTru, string pMaICD
                                                    , string pKQCDoan, string pMaICDP, string pKQCDoanP, object pThanhTien, object pThanhTienVat, object pNgayUong, string pTaiKhoan
                                                    , string pTenMay, string pTenMayWin, string pThangKT, string pNamKT, string pGhiChu, DataTable pDtChiTiet, string pKhoCP, string pKhoCPCha, string pKyHieu, DateTime pGioLap
                                                    , object pToaXuatVien, object pToaCon, string pMaCon, object pThanhTienBHYT
                                                    , string pThanhToan, string pMaPhong, string pMaCLS, string pIDChiDinh
                                                    , string pIDDienBien, string matt, NpgsqlTransaction pTrans)
        {
            // Writes one chungtu header and then one pshdxn row per kept detail line, all under
            // pTrans. Nothing here commits; the caller owns the transaction.
            try
            {
                object tamin = DBNull.Value;
                if (pMaPhong != "") tamin = pMaPhong;
                // strColumn, pType and pValue are parallel 36-entry arrays, and entry i of each
                // describes the same column, so a column must be added or removed at the same
                // index in all three. ngayhd and ngaylap are sent as Date, which drops their time
                // part, and the time travels separately in giolap as Timestamp.
                string[] strColumn = {"sohd","ngayhd", "ngaylap","loaixn","mabn", "makh","madt","manv","madv", "noitru","khochan","khole"
                                      ,"thanhtien","ngayuong","maicd","kqcdoan","maicdp","kqcdoanp","loaitoa","taikhoan","tenmay","thangkt","namkt" ,"ghichu", "kyhieu","giolap"
                                      ,"tienvat","toaxv","toacon","macon","thanhtienbhyt","thanhtoan","macls","idchidinh","iddienbien","tutruc"
                     };
                NpgsqlTypes.NpgsqlDbType[] pType = {NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Date, NpgsqlTypes.NpgsqlDbType.Date, NpgsqlTypes.NpgsqlDbType.Varchar,
                                                 NpgsqlTypes.NpgsqlDbType.Varchar,NpgsqlTypes.NpgsqlDbType.Varchar,NpgsqlTypes.NpgsqlDbType.Varchar,NpgsqlTypes.NpgsqlDbType.Varchar,NpgsqlTypes.NpgsqlDbType.Varchar,
                                                 NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Varchar,
                                                 NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Numeric,
                                                 NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar,
                                                 NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Timestamp, NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Numeric,
                                                 NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Varchar,
                                                 NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar
                                                };
                // The khochan column receives pKhoCPCha, khole receives pKhoCP, and tutruc
                // receives matt. The argument order in the signature differs from the column order
                // here, so compare by index when editing.
                object[] pValue = { pSoHD, pNgayHD, pNgayLap, pLoaiXN, pMaBN, pMaKH, pMaDT, pMaNV, pMaDV, pNoiTru, pKhoCPCha, pKhoCP, pThanhTien, pNgayUong, pMaICD
                                    , pKQCDoan, pMaICDP, pKQCDoanP, pLoaiToa, pTaiKhoan, pTenMay, pThangKT, pNamKT, pGhiChu,pKyHieu,pGioLap
                                    ,pThanhTienVat,pToaXuatVien,pToaCon,pMaCon,pThanhTienBHYT,pThanhToan,pMaCLS,pIDChiDinh,pIDDienBien,matt
                };
                this.funInsert(strColumn, pType, "current.chungtu", pValue, pTrans);
                // A detail row is skipped only when its mahh is empty and its sohd differs from
                // pSoHD. A row with an empty mahh but the same sohd, or with another sohd but a
                // non-empty mahh, still goes on to the trangthai test.
                foreach (DataRow dr in pDtChiTiet.Rows)
                {
                    if (dr["mahh"].ToString() == "" && dr["sohd"].ToString() != pSoHD)
                    {
                        continue;
                    }
                    else
                    {
                        // Rows that AddHangHoaSoNgayUong has marked trangthai 2 have been replaced
                        // by other lines, so they are not stored.
                        if (dr["trangthai"].ToString() != "2")
                        {
                            // The "0" prefix turns an empty or NULL cell into 0 and leaves a
                            // positive number unchanged ("5" becomes "05"). A negative cell such
                            // as "-3" becomes "0-3", and decimal.Parse then throws, which rolls
                            // back the whole save.
                            decimal pSoLuong = decimal.Parse("0" + dr["soluong"].ToString());
                            decimal pSang = decimal.Parse("0" + dr["sang"].ToString());
                            decimal pTrua = decimal.Parse("0" + dr["trua"].ToString());
                            decimal pChieu = decimal.Parse("0" + dr["chieu"].ToString());
                            decimal pToi = decimal.Parse("0" + dr["toi"].ToString());
                            decimal pGiaBan = decimal.Parse("0" + dr["giaban"].ToString());
                            decimal pThanhTienTemp = decimal.Parse("0" + dr["thanhtien"].ToString());
                            decimal pTienVAT = decimal.Parse("0" + dr["tienvat"].ToString());
                            decimal pGiaBHYT = decimal.Parse("0" + dr["giabhyt"].ToString());
                            decimal pThanhTienBHYTTemp = decimal.Parse("0" + dr["thanhtienbhyt"].ToString());
                            decimal pGiaKC = decimal.Parse("0" + dr["giakc"].ToString());
                            decimal pStt = decimal.Parse("0" + dr["stt"].ToString());
                            // GetHangHoaBHYT and GetThuocK are looked up per item. A null result
                            // becomes "0" through ?. and the prefix, so missing values are stored
                            // as 0.
                            decimal pBHYT = decimal.Parse("0" + this.GetHangHoaBHYT(dr["mahh"].ToString())?.ToString());
                            decimal pThuocK = decimal.Parse("0" + this.GetThuocK(dr["mahh"].ToString(), "")?.ToString());
                            // A second set of parallel arrays with 43 entries each. Every detail
                            // row repeats the header's document, patient, store and period values,
                            // and its tutruc comes from the header's matt, not from the row's own
                            // tutruc column.
                            string[] strColumn1 = {"loaitoa","sohd", "ngayhd", "ngaylap","loaixn","madt", "mabn", "makh","khochan","khole","noitru","madv",
                                                "mahh", "giavat","giaban","solo","handung", "visa","soluong","thanhtien","cachuong",
                                                "taikhoan", "tenmay", "thangkt", "namkt","kyhieu","giolap",
                                                "tienvat", "toaxv", "toacon", "macon","giabhyt","thanhtienbhyt","stt","bhyt","iddienbien","tutruc",
                                                "sang","trua","chieu","toi","giakc","thuock"};
                            NpgsqlTypes.NpgsqlDbType[] pType1 = {NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Date, NpgsqlTypes.NpgsqlDbType.Date, NpgsqlTypes.NpgsqlDbType.Varchar,
                                                             NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar,NpgsqlTypes.NpgsqlDbType.Varchar,NpgsqlTypes.NpgsqlDbType.Varchar,
                                                             NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Varchar,NpgsqlTypes.NpgsqlDbType.Varchar,
                                                             NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar,
                                                             NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Numeric,
                                                             NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar,NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Timestamp,
                                                             NpgsqlTypes.NpgsqlDbType.Numeric,NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Numeric
                                                             , NpgsqlTypes.NpgsqlDbType.Varchar,NpgsqlTypes.NpgsqlDbType.Varchar
                                                             , NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Numeric };
                            // giavat, giaban, solo, handung, visa and cachuong are passed as the
                            // raw cell objects, so DBNull cells are stored as NULL. The quantity
                            // and amount fields are the parsed decimals from above.
                            object[] pValue1 = {pLoaiToa, pSoHD, pNgayHD, pNgayLap, pLoaiXN, pMaDT, pMaBN, pMaKH,pKhoCPCha,pKhoCP, pNoiTru, pMaDV,
                                                dr["mahh"], dr["giavat"],dr["giaban"],dr["solo"],dr["handung"],
                                                dr["visa"],(pSoLuong),(pThanhTienTemp), dr["cachuong"], pTaiKhoan, pTenMay, pThangKT, pNamKT, pKyHieu, pGioLap, (pTienVAT), (pToaXuatVien), (pToaCon), (pMaCon),(pGiaBHYT), (pThanhTienBHYTTemp), (pStt), (pBHYT), (pIDDienBien), matt
                                                , (pSang), (pTrua), (pChieu), (pToi), (pGiaKC), (pThuocK)
                            };

                            this.funInsert(strColumn1, pType1, "current.pshdxn", pValue1, pTrans);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


        /// <summary>
        /// cap nhat soluong muangoai
        /// </summary>
        /// <param name="pMaBN"></param>
        /// <param name="pMaBA"></param>
        /// <param name="pNgay"></param>
        /// <param name="pGiaTri"></param>
        /// <param name="pTrans"></param>
        private void UpdateToaMuaNgoai(string pMaBN, string pMaBA, DateTime pNgay, decimal pGiaTri, NpgsqlTransaction pTrans)
        {
            try
            {
                // Updates the bnnoitru row for this mabn and maba through funUpdate. ColumnWhere
                // names the key columns, while Column, pType and pValue are parallel four-entry
                // arrays whose entries at the same index belong together.
                string[] ColumnWhere = { "mabn", "maba"
                                         };
                string[] Column = { "mabn", "maba", "ngaytoangoaitru","toangoaitru"
                                  };
                NpgsqlTypes.NpgsqlDbType[] pType = { NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar,  NpgsqlTypes.NpgsqlDbType.Timestamp , NpgsqlTypes.NpgsqlDbType.Numeric,
                                                
                                                };
                object[] pValue = { pMaBN,pMaBA,pNgay, pGiaTri
                                  };
                funUpdate("current.bnnoitru", ColumnWhere, Column, pType, pValue, pTrans);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Insert Update toa thuoc.
        /// </summary>
        /// <returns></returns>
        public void UpdateToaThuoc(string pSTT, object pLoaiToa, string pSoHD, DateTime pNgayHD, DateTime pNgayLap, string pLoaiXN, string pMaBN, string pMaKH, string pMaDT, string pMaNV, string pMaDV, object pNoiTru, string pMaICD
                                                        , string pKQCDoan, string pMaICDP, string pKQCDoanP, object pThanhTien, object pThanhTienVat, object pNgayUong, string pTaiKhoan
                                                        , string pTenMay, string pTenMayWin, string pThangKT, string pNamKT, string pGhiChu, DataTable pDtChiTiet, string pKhoCP, string pKhoCPCha, string pKyHieu, DateTime pGioLap
                                                        , object pToaXuatVien, object pToaCon, string pMaCon, object pThanhTienBHYT, string pThanhToan, string pMaPhong, string pMaCLS, string pIDChiDinh
                                                        , string pIDDienBien, string matt)
        {
            // Saves an edited document by flagging the existing rows deleted and inserting the
            // current lines again under the same pSoHD. The stock check runs first and does not
            // use the transaction, so a failing item stops the save before anything is written.
            NpgsqlTransaction trans = bsConn.BeginTransaction();
            try
            {
                foreach (DataRow dr in pDtChiTiet.Rows)
                {
                    if (dr["mahh"].ToString() == "" && dr["sohd"].ToString() != pSoHD)
                    {
                        continue;
                    }
                    else
                    {
                        if (dr["trangthai"].ToString() != "2")
                        {
                            // Lines marked trangthai 2 are not checked, matching the rows that
                            // insertToaThuoc will leave out. The check uses the row's own tutruc
                            // and the header's pKhoCP.
                            if (!KiemTraLoTonKho(pThangKT, pNamKT, dr["mahh"].ToString(), dr["giavat"], dr["giaban"], dr["handung"].ToString(), dr["solo"].ToString(), dr["visa"].ToString(), pKhoCP, dr["tutruc"].ToString()))
                            {
                                // Aborts on the first item that fails the check; the catch below
                                // rolls back the still-empty transaction and rethrows with the
                                // item code in the message.
                                throw new Exception("Khi điều chỉnh, mặt hàng : " + dr["mahh"].ToString() + " không đủ tồn kho !");
                            }
                        }
                    }
                }
                // pStatus false skips the pstonkho adjustment in DeleteToaThuoc, so only the xoa
                // flags change before the new rows go in.
                DeleteToaThuoc(false, pSoHD, pNgayHD, pNgayLap, pDtChiTiet, 0, pMaBN, pMaKH, pKhoCP, pKhoCPCha, pThangKT, pNamKT, trans);
                insertToaThuoc(true, pSTT, pLoaiToa, pSoHD, pNgayHD, pNgayLap, pLoaiXN, pMaBN, pMaKH, pMaDT, pMaNV, pMaDV, pNoiTru, pMaICD
                     , pKQCDoan, pMaICDP, pKQCDoanP, pThanhTien, pThanhTienVat, pNgayUong, pTaiKhoan,
                       pTenMay, pTenMayWin, pThangKT, pNamKT, pGhiChu, pDtChiTiet, pKhoCP, pKhoCPCha, pKyHieu, pGioLap,
                       pToaXuatVien, pToaCon, pMaCon, pThanhTienBHYT, pThanhToan, pMaPhong, pMaCLS, pIDChiDinh, pIDDienBien, matt, trans
                     );
                trans.Commit();
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw ex;
            }
        }

        /// <summary>
        /// Delete toa thuoc.
        /// </summary>
        /// <param name="pSoHD">The p so HD.</param>
        /// <param name="pNgayHD">The p ngay HD.</param>
        /// <param name="pNgayLap">The p ngay lap.</param>
        /// <param name="pDataPSHDXN">The p data PSHDXN.</param>
        /// <param name="pNoiTru">The p noi tru.</param>
        /// <param name="pMaBN">The p ma BN.</param>
        /// <param name="pMaBA">The p ma BA.</param>
        /// <returns></returns>
        public void DeleteToaThuoc(string pSoHD, DateTime pNgayHD, DateTime pNgayLap, DataTable pDtChiTiet, int pNoiTru, string pMaBN, string pMaBA, string pKhoCP, string pKhoCPCha, string pThangKT, string pNamKT)
        {
            // Wraps the private DeleteToaThuoc with pStatus true, so tamxuat is lowered for each
            // detail line before the rows are flagged xoa, all inside one transaction.
            NpgsqlTransaction trans = bsConn.BeginTransaction();
            try
            {
                DeleteToaThuoc(true, pSoHD, pNgayHD, pNgayLap, pDtChiTiet, pNoiTru, pMaBN, pMaBA, pKhoCP, pKhoCPCha, pThangKT, pNamKT, trans);
                trans.Commit();
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw ex;
            }
        }

        /// <summary>
        /// Delete toa thuoc da in.
        /// </summary>
        /// <param name="pSoHD">The p so HD.</param>
        /// <param name="pNgayHD">The p ngay HD.</param>
        /// <param name="pNgayLap">The p ngay lap.</param>
        /// <param name="pDtChiTiet">The p dt chi tiet.</param>
        /// <param name="pNoiTru">The p noi tru.</param>
        /// <param name="MaBN">The ma BN.</param>
        /// <param name="pMaKH">The p ma KH.</param>
        /// <param name="pKhoCP">The p kho CP.</param>
        /// <param name="pKhoCPCha">The p kho CPCha.</param>
        /// <param name="pThangKT">The p thang KT.</param>
        /// <param name="pNamKT">The p nam KT.</param>
        /// <param name="pUserXoa">The p user xoa.</param>
        /// <returns></returns>
        public void DeleteToaThuocDaIn(string pSoHD, DateTime pNgayHD, DateTime pNgayLap, DataTable pDtChiTiet, int pNoiTru, string pMaBN, string pMaBA, string pKhoCP, string pKhoCPCha, string pThangKT, string pNamKT
                                                        , string pUserXoa)
        {
            // Runs the private DeleteToaThuocDaIn with pStatus true in its own transaction: xuat
            // and toncuoi are restored per line before the rows are flagged, and commit or
            // rollback covers all of it.
            NpgsqlTransaction trans = bsConn.BeginTransaction();
            try
            {
                DeleteToaThuocDaIn(true, pSoHD, pNgayHD, pNgayLap, pDtChiTiet, pNoiTru, pMaBN, pMaBA, pKhoCP, pKhoCPCha, pThangKT, pNamKT, pUserXoa, trans);
                trans.Commit();
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw ex;
            }
        }

        /// <summary>
        /// Deletes the toa thuoc da in.
        /// </summary>
        /// <param name="pStatus">if set to <c>true</c> [p status].</param>
        /// <param name="pSoHD">The p so HD.</param>
        /// <param name="pNgayHD">The p ngay HD.</param>
        /// <param name="pNgayLap">The p ngay lap.</param>
        /// <param name="pDtChiTiet">The p dt chi tiet.</param>
        /// <param name="pNoiTru">The p noi tru.</param>
        /// <param name="pMaBN">The p ma BN.</param>
        /// <param name="pMaBA">The p ma BA.</param>
        /// <param name="pKhoCP">The p kho CP.</param>
        /// <param name="pKhoCPCha">The p kho CPCha.</param>
        /// <param name="pThangKT">The p thang KT.</param>
        /// <param name="pNamKT">The p nam KT.</param>
        /// <param name="pUserXoa">The p user xoa.</param>
        /// <param name="pTrans">The p trans.</param>
        private void DeleteToaThuocDaIn(bool pStatus, string pSoHD, DateTime pNgayHD, DateTime pNgayLap, DataTable pDtChiTiet, int pNoiTru, string pMaBN, string pMaBA, string pKhoCP, string pKhoCPCha, string pThangKT, string pNamKT
                                                            , string pUserXoa, NpgsqlTransaction pTrans)
        {
            // For a document whose lines have already gone through CNTruKho, it reverses that step
            // per line and then flags the lines and header deleted. The line list is re-read from
            // the database with noitru 0, and pDtChiTiet is not used for it.
            DataTable dtData;
            string strSQL = "";
            try
            {
                int iLV = clsCommon.Ngay2Number8(pNgayHD);
                if (pStatus)
                {
                    dtData = getChungTuDetail(pSoHD, pMaBN, pMaBA, 0, iLV);
                    foreach (DataRow dr in dtData.Rows)
                    {
                        // Mirrors CNTruKho's xuat and toncuoi changes for a khocp row whose madv
                        // is empty, also matching solo. Example: xuat 12, toncuoi 18 and soluong 2
                        // become xuat 10 and toncuoi 20.
                        strSQL = "update current.pstonkho set "
                                 + " xuat   = coalesce(xuat,0)    - :soluong,"
                                     + " toncuoi   = coalesce(toncuoi,0)    + :soluong"
                                 + @" where khocp   = :khocp
                                   and thangkt = :thangkt
                                   and namkt   = :namkt
                                   and mahh    = :mahh
                                   and giavat  = :giavat
                                   and giaxuat =  :giaxuat
                                   and coalesce(handung,'') = :handung
                                   and coalesce(solo,'') = :solo
                                   and coalesce(madv,'') = ''";
                        this.ExecuteParams(strSQL, pTrans, Par("soluong", dr["soluong"]), Par("khocp", pKhoCP ?? ""), Par("thangkt", pThangKT ?? ""), Par("namkt", pNamKT ?? ""),
                            Par("mahh", dr["mahh"].ToString()), Par("giavat", dr["giavat"]), Par("giaxuat", dr["giaban"]),
                            Par("handung", dr["handung"].ToString()), Par("solo", dr["solo"].ToString()));
                    }
                }
                // pshdxn rows are matched on the exact sohd and on the calendar day of ngaylap,
                // whose day, month and year are written in as integers. xoa = 0 is a plain
                // comparison, so rows with a NULL xoa are not flagged.
                strSQL = "update current.pshdxn set "
                         + " xoa = 1, ngayxoa  = CURRENT_TIMESTAMP"
                         + " where sohd = :sohd"
                             + "       and   date_part('day',ngaylap)   = " + pNgayLap.Day
                             + "       and   date_part('month',ngaylap) = " + pNgayLap.Month
                             + "       and   date_part('year',ngaylap)  = " + pNgayLap.Year
                             + "       and   loaixn = 'xbb'"
                             + "       and   xoa = 0 ";
                this.ExecuteParams(strSQL, pTrans, Par("sohd", pSoHD ?? ""));
                // chungtu is matched case-insensitively through upper(sohd), and ToUpper is called
                // on pSoHD directly, so a null pSoHD throws here instead of falling back to "".
                // The update also records the deleting user in userin and a fixed note in ghichu.
                strSQL = "update current.chungtu set "
                         + " xoa = 1, ngayxoa = CURRENT_TIMESTAMP, "
                         + " userin = :userin, ghichu = 'Xóa chứng từ đã in'"
                         + " where upper(sohd) = :sohd"
                             + "        and   date_part('day',ngaylap)   = " + pNgayLap.Day
                             + "        and   date_part('month',ngaylap) = " + pNgayLap.Month
                             + "        and   date_part('year',ngaylap)  = " + pNgayLap.Year
                             + "        and   loaixn = 'xbb'"
                             + "        and   xoa = 0 ";
                this.ExecuteParams(strSQL, pTrans, Par("userin", pUserXoa ?? ""), Par("sohd", pSoHD.ToUpper()));
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Deletes the toa thuoc.
        /// </summary>
        /// <param name="pStatus">if set to <c>true</c> [p status].</param>
        /// <param name="pSoHD">The p so HD.</param>
        /// <param name="pNgayHD">The p ngay HD.</param>
        /// <param name="pNgayLap">The p ngay lap.</param>
        /// <param name="pDtChiTiet">The p dt chi tiet.</param>
        /// <param name="pNoiTru">The p noi tru.</param>
        /// <param name="pMaBN">The p ma BN.</param>
        /// <param name="pMaBA">The p ma BA.</param>
        /// <param name="pKhoCP">The p kho CP.</param>
        /// <param name="pKhoCPCha">The p kho CPCha.</param>
        /// <param name="pThangKT">The p thang KT.</param>
        /// <param name="pNamKT">The p nam KT.</param>
        /// <param name="pTrans">The p trans.</param>
        private void DeleteToaThuoc(bool pStatus, string pSoHD, DateTime pNgayHD, DateTime pNgayLap, DataTable pDtChiTiet, int pNoiTru, string pMaBN, string pMaBA, string pKhoCP, string pKhoCPCha, string pThangKT, string pNamKT
                                                        , NpgsqlTransaction pTrans)
        {
            // Flags a document's lines and header as deleted. With pStatus true it first lowers
            // tamxuat for each stored line, so reserved amounts are released before the rows go.
            DataTable dtData;
            string strSQL = "";
            string strTamXuat = "";
            try
            {
                int iLV = clsCommon.Ngay2Number8(pNgayHD);
                if (pStatus)
                {
                    // Lines are read again from the database with noitru 0, so the values
                    // subtracted are the stored quantities, not any edits the caller holds.
                    dtData = getChungTuDetail(pSoHD, pMaBN, pMaBA, 0, iLV);
                    foreach (DataRow dr in dtData.Rows)
                    {
                        strTamXuat = "";
                        // This lookup does not filter on solo, so ExecuteScalar returns tamxuat
                        // from the first matching row only, while the UPDATE below uses the same
                        // filter and changes every matching row.
                        strTamXuat += " SELECT tamxuat FROM current.pstonkho ";
                        strTamXuat += " WHERE khocp   = :khocp";
                        strTamXuat += "   and thangkt = :thangkt";
                        strTamXuat += "   and namkt   = :namkt";
                        strTamXuat += "   and mahh    = :mahh";
                        strTamXuat += "   and giavat  = :giavat";
                        strTamXuat += "   and giaxuat =  :giaxuat";
                        strTamXuat += "   and coalesce(handung,'')= :handung";
                        strTamXuat += "   and coalesce(madv,'') = ''";
                        NpgsqlCommand selTamXuat = new NpgsqlCommand(strTamXuat, this.bsConn);
                        selTamXuat.Parameters.AddWithValue("khocp", pKhoCP ?? "");
                        selTamXuat.Parameters.AddWithValue("thangkt", pThangKT ?? "");
                        selTamXuat.Parameters.AddWithValue("namkt", pNamKT ?? "");
                        selTamXuat.Parameters.AddWithValue("mahh", dr["mahh"].ToString());
                        selTamXuat.Parameters.AddWithValue("giavat", dr["giavat"]);
                        selTamXuat.Parameters.AddWithValue("giaxuat", dr["giaban"]);
                        selTamXuat.Parameters.AddWithValue("handung", dr["handung"].ToString());
                        double dblTamXuat = Convert.ToDouble(selTamXuat.ExecuteScalar());
                        double dblSoLuong = 0;
                        // Subtracts the smaller of the line quantity and the current tamxuat, so
                        // the value read never goes below zero. Example: tamxuat 3 and soluong 5
                        // subtract 3; tamxuat 8 and soluong 5 subtract 5.
                        if (dblTamXuat >= Convert.ToDouble(dr["soluong"]))
                            dblSoLuong =
                                   Convert.ToDouble(dr["soluong"]);
                        else
                            dblSoLuong = dblTamXuat;
                        strSQL = "update current.pstonkho "
                                 + " set tamxuat   = coalesce(tamxuat,0)   - :soluong"
                                 + @" where khocp   = :khocp
                                   and thangkt = :thangkt
                                   and namkt   = :namkt
                                   and mahh    = :mahh
                                   and giavat  = :giavat
                                   and giaxuat =  :giaxuat
                                   and coalesce(handung,'') = :handung
                                   and coalesce(madv,'') = ''";
                        this.ExecuteParams(strSQL, pTrans, Par("soluong", dblSoLuong), Par("khocp", pKhoCP ?? ""), Par("thangkt", pThangKT ?? ""), Par("namkt", pNamKT ?? ""),
                            Par("mahh", dr["mahh"].ToString()), Par("giavat", dr["giavat"]), Par("giaxuat", dr["giaban"]),
                            Par("handung", dr["handung"].ToString()));
                    }
                }
                // The same day-matched soft delete as in DeleteToaThuocDaIn, but without setting
                // userin or ghichu on chungtu.
                strSQL = "update current.pshdxn set "
                         + " xoa = 1, ngayxoa  = CURRENT_TIMESTAMP"
                         + " where sohd = :sohd"
                             + "       and   date_part('day',ngaylap)   = " + pNgayLap.Day
                             + "       and   date_part('month',ngaylap) = " + pNgayLap.Month
                             + "       and   date_part('year',ngaylap)  = " + pNgayLap.Year
                             + "       and   loaixn = 'xbb'"
                             + "       and   xoa = 0 ";
                this.ExecuteParams(strSQL, pTrans, Par("sohd", pSoHD ?? ""));
                strSQL = "update current.chungtu set "
                         + " xoa = 1, ngayxoa = CURRENT_TIMESTAMP"
                         + " where upper(sohd) = :sohd"
                             + "        and   date_part('day',ngaylap)   = " + pNgayLap.Day
                             + "        and   date_part('month',ngaylap) = " + pNgayLap.Month
                             + "        and   date_part('year',ngaylap)  = " + pNgayLap.Year
                             + "        and   loaixn = 'xbb'"
                             + "        and   xoa = 0 ";
                this.ExecuteParams(strSQL, pTrans, Par("sohd", pSoHD.ToUpper()));
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Adds pSoLuong to tamxuat on the matching pstonkho row or rows; callers pass a negative
        /// amount to release a reservation and a positive one to reserve. The solo column is not
        /// matched, so every solo of a lot key changes together.
        /// </summary>
        private void CNTonKho(string pMaTT, string pKhoCP, string pSoHD, string pMahh, object pGiaVat, object pGiaXuat, string pHandung
                    , object pSoLuong, string pThangKT, string pNamKT, NpgsqlTransaction pTrans)
        {
            string strSQL = "";
            NpgsqlParameter parKho;
            // A blank pMaTT selects a khocp row, matched case-insensitively, whose madv is empty.
            // Any other pMaTT selects a row whose khocp is empty and whose madv matches the
            // trimmed code, also case-insensitively. A null pMaTT throws on Trim.
            if (pMaTT.Trim().Equals(""))
            {
                strSQL = " update current.pstonkho "
                          + " set    tamxuat      =  coalesce(tamxuat,0)    + (:soluong)"
                          + @" where mahh  = :mahh
                            and giavat   =  :giavat
                            and giaxuat  =  :giaxuat
                            and coalesce(handung,'') = :handung
                            and thangkt = :thangkt
                            and namkt   = :namkt
                            and xoa     = 0
                            and upper(khocp)   = :khocp
                            and coalesce(madv,'') = ''
    ";
                // pKhoCP must not be null on this path, because ToUpper is called on it directly.
                parKho = Par("khocp", pKhoCP.ToUpper());
            }
            else
            {
                strSQL = " update current.pstonkho "
                          + " set    tamxuat      =  coalesce(tamxuat,0)    + (:soluong)"
                          + @" where mahh  = :mahh
                            and giavat   =  :giavat
                            and giaxuat  =  :giaxuat
                            and coalesce(handung,'') = :handung
                            and thangkt = :thangkt
                            and namkt   = :namkt
                            and xoa     = 0
                            and coalesce(khocp,'')   = ''
                            and upper(coalesce(madv,'')) = :madv
    ";
                parKho = Par("madv", pMaTT.Trim().ToUpper());
            }
            this.ExecuteParams(strSQL, pTrans, Par("soluong", pSoLuong), Par("mahh", pMahh ?? ""), Par("giavat", pGiaVat), Par("giaxuat", pGiaXuat),
                Par("handung", pHandung ?? ""), Par("thangkt", pThangKT ?? ""), Par("namkt", pNamKT ?? ""), parKho);
        }

        /// <summary>
        /// Deletes the temp.
        /// </summary>
        /// <param name="pSoHD">The p so HD.</param>
        /// <param name="pLoaiXN">The p loai XN.</param>
        /// <param name="pTenMay">The p ten may.</param>
        /// <param name="pTenMayWin">The p ten may win.</param>
        /// <param name="pMaDV">The p ma DV.</param>
        /// <param name="pKhoCP">The p kho CP.</param>
        /// <param name="pTrans">The p trans.</param>
        private void DeleteTemp(string pSoHD, string pLoaiXN, string pTenMay, string pTenMayWin, string pMaDV, string pKhoCP
                                , NpgsqlTransaction pTrans)
        {
            // Deletes bangtemp rows matching all six values in the given transaction. loaixn is
            // compared in upper case on both sides, so it ignores letter case, while the other
            // five values must match exactly. A null pLoaiXN throws on ToUpper.
            string strSQL = "delete from current.bangtemp "
                                 + " where sohd = :sohd"
                                     + "   and  upper(loaixn) = :loaixn"
                                     + "   and  tenmay   = :tenmay"
                                     + "   and  tenmaywin   = :tenmaywin"
                                     + "   and  madv   = :madv"
                                     + "   and  khocp   = :khocp";
            NpgsqlCommand myCommand = new NpgsqlCommand(strSQL, this.bsConn);
            myCommand.Parameters.AddWithValue("sohd", pSoHD ?? "");
            myCommand.Parameters.AddWithValue("loaixn", pLoaiXN.ToUpper());
            myCommand.Parameters.AddWithValue("tenmay", pTenMay ?? "");
            myCommand.Parameters.AddWithValue("tenmaywin", pTenMayWin ?? "");
            myCommand.Parameters.AddWithValue("madv", pMaDV ?? "");
            myCommand.Parameters.AddWithValue("khocp", pKhoCP ?? "");
            myCommand.Transaction = pTrans;
            myCommand.ExecuteNonQuery();
        }

        /// <summary>
        /// Fills pDtChiTiet with new lines for pMaHang, taking pSoLuong from the item's lots in
        /// list order, and reserves each amount in tamxuat through CNTonKho. It also releases or
        /// frees the lines being replaced. pSuaHang chooses between two flows, and the caller's
        /// DataTables are changed in memory even when the database work rolls back.
        /// </summary>
        public void AddHangHoaSoNgayUong(bool pSuaHang, string pStatus, DateTime pNgayLV, string pSoHD, string pMakh, string pMaHangUpdate, double pSoLuongUpDate
                                            , string pMaHang, double pSoLuong, string pCachUong
                                            , DataTable pDtLoHH, DataTable pDtChiTiet
                                            , string pKhoCP, int pSTTThuoc, string pThangKT, string pNamKT, string pMaTT)
        {
            // Starts as null because the transaction begins partway through either branch; the
            // catch uses trans?. so a failure before BeginTransaction skips Rollback.
            NpgsqlTransaction trans = null;
            try
            {
                if (pSuaHang)
                {
                    // Lots are read fresh, without the transaction, and the loop below adds the
                    // quantities of the matching existing lines back into each lot's toncuoi, so
                    // the allocation can reuse what those lines held.
                    DataTable dtLoHH = GetCacLoHangHoa(pThangKT, pNamKT, pMaHang, pKhoCP, pMaTT);
                    foreach (DataRow dr in dtLoHH.Rows)
                    {
                        // Uses object Equals on boxed cell values, so both tables must hold the
                        // same CLR type in a column: a boxed decimal 5 does not equal a boxed
                        // double 5.
                        foreach (DataRow drChiTiet in pDtChiTiet.Rows)
                        {
                            //so sanh tung dong HH trong chi tiet chung tu vs table ton kho
                            if ((dr["mahh"].Equals(drChiTiet["mahh"])) && (dr["giavat"].Equals(drChiTiet["giavat"])) && (dr["giaxuat"].Equals(drChiTiet["giaban"])) && (dr["handung"].Equals(drChiTiet["handung"])) && (drChiTiet["trangthai"].ToString() != "2"))
                            {
                                // Example: a lot with toncuoi 4 and an existing line of 6 on that
                                // lot becomes 10 in memory, and nothing is written to the database
                                // yet.
                                dr["toncuoi"] = Convert.ToDouble(dr["toncuoi"]) + Convert.ToDouble(drChiTiet["soluong"]);
                                // trangthai 1 marks the line as released; after allocation, the
                                // RowFilter below collects these lines to return their tamxuat.
                                drChiTiet["trangthai"] = 1;
                                // AcceptChanges clears the Modified state so the rows report as
                                // Unchanged; it does not save anything to the database.
                                dtLoHH.AcceptChanges();
                            }
                        }
                        pDtChiTiet.AcceptChanges();
                    }
                    trans = this.bsConn.BeginTransaction();
                    double dblTemp = 0;
                    // Walks the lots in the order GetCacLoHangHoa returned and skips empty ones,
                    // so that order decides which lot is used first.
                    foreach (DataRow dr in dtLoHH.Rows)
                    {
                        double dblTonCuoi = Convert.ToDouble(dr["toncuoi"]);
                        if (dblTonCuoi > 0)
                        {
                            // The new line copies the lot's prices and handung, gets change 1 so
                            // the filter below picks it up for reserving, and gets pSTTThuoc as
                            // stt and pMaTT as tutruc.
                            DataRow dnew = pDtChiTiet.NewRow();
                            dnew["mahh"] = dr["mahh"];
                            dnew["tenhh"] = dr["tenhh"];
                            dnew["dvt"] = dr["dvt"];
                            dnew["giavat"] = dr["giavat"];
                            dnew["giaban"] = dr["giaxuat"];
                            dnew["giabhyt"] = dr["giabhyt"];
                            dnew["giakc"] = dr["giakc"];
                            dnew["handung"] = dr["handung"];
                            dnew["trangthai"] = 0;
                            dnew["change"] = 1;
                            dnew["cachuong"] = pCachUong;
                            dnew["stt"] = pSTTThuoc;
                            dnew["tutruc"] = pMaTT;
                            // Takes the smaller of the remaining amount and the lot's toncuoi.
                            // Example: pSoLuong 10 with lots of 4 and 8 yields lines of 4 and 6,
                            // after which the loop stops. If all lots together hold less than
                            // pSoLuong, the loop ends with the rest unassigned.
                            if (dblTonCuoi >= pSoLuong)
                            {
                                dnew["soluong"] = pSoLuong;
                                // Amounts use the unit price rounded to isole digits, then
                                // multiplied. With isole 0, giaxuat 1234.5 and quantity 3 give
                                // 1235 × 3 = 3705. A NULL price reads as "" and becomes 0 through
                                // the "0" prefix.
                                double dblThanhTien = pSoLuong * Math.Round(Convert.ToDouble("0" + dr["giaxuat"].ToString()), this.isole, MidpointRounding.AwayFromZero);
                                double dblTienVAT = pSoLuong * Math.Round(Convert.ToDouble("0" + dr["giavat"].ToString()), this.isole, MidpointRounding.AwayFromZero);
                                double dblThanhTienBHYT = pSoLuong * Math.Round(Convert.ToDouble(dr["giabhyt"].ToString() == "" ? 0 : dr["giabhyt"]), this.isole, MidpointRounding.AwayFromZero);
                                dnew["thanhtien"] = dblThanhTien;
                                dnew["tienvat"] = dblTienVAT;
                                dnew["thanhtienbhyt"] = dblThanhTienBHYT;
                                dblTemp = pSoLuong;
                                pSoLuong = 0;
                            }
                            else
                            {
                                // A line cut short by a lot gets sang, trua, chieu and toi set to
                                // 0; a line that covers the rest of the request leaves them unset.
                                dnew["soluong"] = dblTonCuoi;
                                dnew["sang"] = 0;
                                dnew["trua"] = 0;
                                dnew["chieu"] = 0;
                                dnew["toi"] = 0;
                                double dblThanhTien = dblTonCuoi * Math.Round(Convert.ToDouble("0" + dr["giaxuat"].ToString()), this.isole, MidpointRounding.AwayFromZero);
                                double dblTienVAT = dblTonCuoi * Math.Round(Convert.ToDouble("0" + dr["giavat"].ToString()), this.isole, MidpointRounding.AwayFromZero);
                                double dblThanhTienBHYT = dblTonCuoi * Math.Round(Convert.ToDouble(dr["giabhyt"].ToString() == "" ? 0 : dr["giabhyt"]), this.isole, MidpointRounding.AwayFromZero);
                                dnew["thanhtien"] = dblThanhTien;
                                dnew["tienvat"] = dblTienVAT;
                                dnew["thanhtienbhyt"] = dblThanhTienBHYT;
                                dblTemp = dblTonCuoi;
                                pSoLuong = pSoLuong - dblTonCuoi;
                            }
                            // The line is added to the caller's table at once, so it stays there
                            // even if a later CNTonKho call fails and the transaction rolls back.
                            pDtChiTiet.Rows.Add(dnew);
                            pDtChiTiet.AcceptChanges();
                        }
                        if (pSoLuong == 0)
                        {
                            break;
                        }
                    }
                    // The filters compare the text '1', matching the varchar trangthai and change
                    // columns that getChungTuDetail produces. dt1 holds the released lines and dt2
                    // the new ones.
                    pDtChiTiet.DefaultView.RowFilter = " trangthai = '1' ";

                    DataTable dt1 = pDtChiTiet.DefaultView.ToTable();
                    // The filter stays set on pDtChiTiet.DefaultView after the method returns, so
                    // anything bound to that view shows only rows with change '1' until the caller
                    // clears it.
                    pDtChiTiet.DefaultView.RowFilter = " change = '1' ";
                    DataTable dt2 = pDtChiTiet.DefaultView.ToTable();
                    // Releases first: each released line gives back its quantity as a negative
                    // tamxuat change on the key taken from its own tutruc.
                    foreach (DataRow dr in dt1.Rows)
                    {
                        this.CNTonKho(dr["tutruc"].ToString().Trim(), pKhoCP, pSoHD, dr["mahh"].ToString(), dr["giavat"], dr["giaban"]
                                                , dr["handung"].ToString(), -Convert.ToDouble("0" + dr["soluong"].ToString()), pThangKT, pNamKT, trans);
                    }
                    // Then reserves each new line. Example: replacing a line of 6 with lines of 4
                    // and 6 changes tamxuat by −6 on the old line's key, then +4 and +6 on the two
                    // new lines' keys.
                    foreach (DataRow dr in dt2.Rows)
                    {
                        this.CNTonKho(dr["tutruc"].ToString().Trim(), pKhoCP, pSoHD, dr["mahh"].ToString(), dr["giavat"], dr["giaban"]
                                                , dr["handung"].ToString(), Convert.ToDouble("0" + dr["soluong"].ToString()), pThangKT, pNamKT, trans);
                    }
                    trans.Commit();
                }
                else
                {
                    // This flow runs entirely inside the transaction: first it frees the current
                    // lines of pMaHang, then it allocates pSoLuong again from lots.
                    double dblTemp = 0.0;
                    double dblSoLuongOb = 0.0;
                    int intSTT = -1;
                    trans = this.bsConn.BeginTransaction();
                    // Reads the stt of the first live line for pMaHang so the new lines keep the
                    // same position; intSTT stays -1 if there is none.
                    foreach (DataRow dr in pDtChiTiet.Rows)
                    {
                        string strMahh = dr["mahh"].ToString();
                        string strTrangthai = dr["trangthai"].ToString();
                        int intTemp = Convert.ToInt32("0" + dr["stt"].ToString());
                        if ((strTrangthai != "2") && (pMaHang == strMahh))
                        {
                            dblSoLuongOb += Convert.ToDouble(dr["soluong"]);
                            if (intSTT == -1) intSTT = intTemp;
                        }
                    }
                    // Matches every live detail line against every lot on mahh, exact double
                    // prices and handung. Every detail row is converted to double, whatever its
                    // item, so a NULL giavat, giaban or soluong anywhere in the table throws.
                    foreach (DataRow dr in pDtLoHH.Rows)
                    {
                        string strMahh = dr["mahh"].ToString();
                        double dbgiavat = Convert.ToDouble(dr["giavat"]);
                        double dbgiaban = Convert.ToDouble(dr["giaxuat"]);
                        string strhandung = dr["handung"].ToString();
                        foreach (DataRow drC in pDtChiTiet.Rows)
                        {
                            string strMahhC = drC["mahh"].ToString();
                            double dbgiavatC = Convert.ToDouble(drC["giavat"]);
                            double dbgiabanC = Convert.ToDouble(drC["giaban"]);
                            double dblSoLuongC = -Convert.ToDouble(drC["soluong"]);
                            string strHandungC = drC["handung"].ToString();
                            string strSoLoC = drC["solo"].ToString();
                            string strVisaC = drC["visa"].ToString();
                            string strTrangThaiC = drC["trangthai"].ToString();
                            if ((strTrangThaiC != "2") && (strMahh == strMahhC) && (dbgiavat == dbgiavatC) && (dbgiaban == dbgiabanC) && (strhandung == strHandungC))
                            {
                                // Unless pStatus is "S", the line's reservation is released in the
                                // database as a negative tamxuat change; with "S" the quantity is
                                // only added back to the lot's toncuoi in memory.
                                if (pStatus != "S")
                                {
                                    this.CNTonKho(drC["tutruc"].ToString().Trim(), pKhoCP, pSoHD, strMahhC, dbgiavatC, dbgiabanC, strHandungC, dblSoLuongC, pThangKT, pNamKT, trans);
                                }
                                else
                                {
                                    dr["toncuoi"] = Convert.ToDouble(dr["toncuoi"]) + Convert.ToDouble(drC["soluong"]);
                                }
                                // trangthai 2 marks the line as replaced; insertToaThuoc and later
                                // calls skip it, and it is not removed from the table.
                                drC["trangthai"] = 2;
                            }
                        }
                    }
                    // Without "S", the lots are read again from the database so the released
                    // amounts show in toncuoi. With "S", a copy of pDtLoHH carries the in-memory
                    // additions, and the caller's pDtLoHH keeps those changed toncuoi values.
                    DataTable dtt;
                    if (pStatus != "S")
                        dtt = this.GetCacLoHangHoa(pThangKT, pNamKT, pMaHang, pKhoCP, pMaTT);
                    else
                        dtt = pDtLoHH.Copy();
                    foreach (DataRow dr in dtt.Rows)
                    {
                        double dblTonCuoi = Convert.ToDouble(dr["toncuoi"]);
                        if (dblTonCuoi > 0)
                        {
                            DataRow dnew = pDtChiTiet.NewRow();
                            dnew["mahh"] = dr["mahh"];
                            dnew["tenhh"] = dr["tenhh"];
                            dnew["dvt"] = dr["dvt"];
                            dnew["giavat"] = dr["giavat"];
                            dnew["giaban"] = dr["giaxuat"];
                            dnew["giabhyt"] = dr["giabhyt"];
                            dnew["handung"] = dr["handung"];
                            dnew["visa"] = dr["visa"];
                            dnew["solo"] = dr["solo"];
                            dnew["trangthai"] = 0;
                            dnew["change"] = 0;
                            dnew["cachuong"] = pCachUong;
                            // Reuses the stt of the replaced line when one was found, so the new
                            // lines take its place in the order; otherwise pSTTThuoc is used.
                            dnew["stt"] = intSTT != -1 ? intSTT : pSTTThuoc;
                            dnew["tutruc"] = pMaTT;
                            // Same take-the-smaller split as the other flow. Example: pSoLuong 5
                            // against lots of 2 and 9 gives lines of 2 and 3, with sang to toi set
                            // to 0 only on the first.
                            if (dblTonCuoi >= pSoLuong)
                            {
                                dnew["soluong"] = pSoLuong;
                                double dblThanhTien = pSoLuong * Math.Round(Convert.ToDouble("0" + dr["giaxuat"].ToString()), this.isole, MidpointRounding.AwayFromZero);
                                double dblTienVAT = pSoLuong * Math.Round(Convert.ToDouble("0" + dr["giavat"].ToString()), this.isole, MidpointRounding.AwayFromZero);
                                double dblThanhTienBHYT = pSoLuong * Math.Round(Convert.ToDouble(dr["giabhyt"].ToString() == "" ? 0 : dr["giabhyt"]), this.isole, MidpointRounding.AwayFromZero);
                                dnew["thanhtien"] = dblThanhTien;
                                dnew["tienvat"] = dblTienVAT;
                                dnew["thanhtienbhyt"] = dblThanhTienBHYT;
                                dblTemp = pSoLuong;
                                pSoLuong = 0;
                            }
                            else
                            {
                                dnew["soluong"] = dblTonCuoi;
                                dnew["sang"] = 0;
                                dnew["trua"] = 0;
                                dnew["chieu"] = 0;
                                dnew["toi"] = 0;
                                double dblThanhTien = dblTonCuoi * Math.Round(Convert.ToDouble("0" + dr["giaxuat"].ToString()), this.isole, MidpointRounding.AwayFromZero);
                                double dblTienVAT = dblTonCuoi * Math.Round(Convert.ToDouble("0" + dr["giavat"].ToString()), this.isole, MidpointRounding.AwayFromZero);
                                double dblThanhTienBHYT = dblTonCuoi * Math.Round(Convert.ToDouble(dr["giabhyt"].ToString() == "" ? 0 : dr["giabhyt"]), this.isole, MidpointRounding.AwayFromZero);
                                dnew["thanhtien"] = dblThanhTien;
                                dnew["tienvat"] = dblTienVAT;
                                dnew["thanhtienbhyt"] = dblThanhTienBHYT;
                                dblTemp = dblTonCuoi;
                                pSoLuong = pSoLuong - dblTonCuoi;
                            }
                            pDtChiTiet.Rows.Add(dnew);
                            pDtChiTiet.AcceptChanges();
                            // Both branches make the same call, so pStatus has no effect on this
                            // step: each new line reserves dblTemp, the amount just taken, in
                            // tamxuat.
                            if (pStatus != "S")
                            {
                                this.CNTonKho(dnew["tutruc"].ToString().Trim(),
                                    pKhoCP, pSoHD, dr["mahh"].ToString(), dr["giavat"], dr["giaxuat"], dr["handung"].ToString()
                                                , dblTemp, pThangKT, pNamKT, trans);
                            }
                            else
                            {
                                this.CNTonKho(dnew["tutruc"].ToString().Trim(),
                                    pKhoCP, pSoHD, dr["mahh"].ToString(), dr["giavat"], dr["giaxuat"], dr["handung"].ToString()
                                                , dblTemp, pThangKT, pNamKT, trans);
                            }

                        }
                        if (pSoLuong == 0)
                        {
                            break;
                        }
                    }
                    trans.Commit();
                }
            }
            catch (Exception ex)
            {
                // Rolls back only the database part; rows already added to pDtChiTiet and
                // trangthai values already changed stay as they are.
                trans?.Rollback();
                // Shows an error box through MsgBoxAdv before rethrowing, so callers that also
                // report the error will show it twice.
                MessageBoxAdv.MsgBoxAdv.Error("Lỗi thêm thuốc, VTTH.", ex);
                // Rethrows with the original stack trace intact.
                throw;
            }
        }

        /// <summary>
        /// Applies a single tamxuat change through CNTonKho in its own transaction. pSoLuong is
        /// passed unchanged, so the caller's sign decides whether the reservation grows or shrinks.
        /// </summary>
        public void DeleteDetailsToathuoc(string pMaTT, DateTime pNgayLV, string pSoHD
                                            , string pMahh, object pGiavat, object pGiaxuat, string pHandung, string pVisa, string pSolo, double pSoLuong
                                            , object pTonKho, string pKhoCP, string pThangKT, string pNamKT)
        {
            NpgsqlTransaction trans = this.bsConn.BeginTransaction();
            try
            {
                this.CNTonKho(pMaTT, pKhoCP, pSoHD, pMahh, pGiavat, pGiaxuat, pHandung, pSoLuong, pThangKT, pNamKT, trans);
                trans.Commit();
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw ex;
            }
        }

        /// <summary>
        /// Undoes the reservations made while editing, in one transaction. With pThem 0 every row
        /// of pData is released; otherwise pData is released and pDataOld is reserved again.
        /// Example: a pData row of 5 and a pDataOld row of 3 change tamxuat by −5 and then +3.
        /// </summary>
        public void CancelAddNew(int pThem, string pSoHD, DateTime pNgayLV
                                        , DataTable pData, DataTable pDataOld
                                        , int pToaTuTruc, string pMaKhoTuTruc, string pKhoCP, string pThangKT, string pNamKT)
        {
            NpgsqlTransaction trans = bsConn.BeginTransaction();
            try
            {
                if (pThem == 0)
                {
                    foreach (DataRow dr in pData.Rows)
                    {
                        double dblSoLuong = -Convert.ToDouble("0" + dr["soluong"].ToString());
                        this.CNTonKho(dr["tutruc"].ToString().Trim(), pKhoCP, dr["sohd"].ToString(), dr["mahh"].ToString(), dr["giavat"], dr["giaban"], dr["handung"].ToString(), dblSoLuong
                                                    , pThangKT, pNamKT, trans);
                    }
                }
                else
                {
                    foreach (DataRow dr in pData.Rows)
                    {
                        double dblSoLuong = -Convert.ToDouble("0" + dr["soluong"].ToString());
                        this.CNTonKho(dr["tutruc"].ToString().Trim(), pKhoCP, dr["sohd"].ToString(), dr["mahh"].ToString(), dr["giavat"], dr["giaban"], dr["handung"].ToString(), dblSoLuong
                                                    , pThangKT, pNamKT, trans);
                    }
                    foreach (DataRow dr in pDataOld.Rows)
                    {
                        double dblSoLuong = Convert.ToDouble("0" + dr["soluong"].ToString());
                        this.CNTonKho(dr["tutruc"].ToString().Trim(), pKhoCP, dr["sohd"].ToString(), dr["mahh"].ToString(), dr["giavat"], dr["giaban"], dr["handung"].ToString(), dblSoLuong
                                                    , pThangKT, pNamKT, trans);
                    }
                }
                trans.Commit();
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw ex;
            }
        }

        /// <summary>
        /// Returns per-lot totals for the items listed in pMaHang. pMaHang is placed into the SQL
        /// verbatim after "mahh in", so it must be a complete parenthesized list such as ('A','B'),
        /// while the other values are bound.
        /// </summary>
        public DataTable GetTableTonKho(string pKhoCP, string pMaHang, string pThangKT, string pNamKT)
        {
            // toncuoi here is summed from tondau+nhap-xuat, not read from the stored toncuoi
            // column. If any of the three is NULL on a row, that row's term is NULL and sum skips
            // it.
            string strSQL = " select mahh, giavat, giaxuat, handung, solo, sum(coalesce(tamxuat, 0)) as tamxuat, sum(tondau+nhap-xuat) as toncuoi "
                    + " from current.pstonkho "
                    + @" where khocp = :khocp
                       and thangkt = :thangkt
                       and namkt = :namkt
                       and xoa = 0
                       and uutien != '2'
                       and coalesce(madv,'') = ''
                       and mahh in " + pMaHang + @"
                 group by mahh, giavat, giaxuat, handung, solo
                 order by mahh";
            // uutien != '2' also drops rows whose uutien is NULL, because that comparison yields
            // NULL.
            return this.GetTableParams(strSQL, null, Par("khocp", pKhoCP ?? ""), Par("thangkt", pThangKT ?? ""), Par("namkt", pNamKT ?? ""));
        }

        public bool checkSOHD
           (string pSOHD)
        {
            // Returns true if any chungtu row has this sohd, whether or not it is flagged xoa, in
            // any patient or period.
            bool blnReturn = false;
            try
            {
                string strSQL = "";
                strSQL += " SELECT EXISTS(";
                strSQL += " SELECT * FROM current.chungtu ";
                strSQL += " WHERE sohd = :sohd ";
                strSQL += " ) ";
                NpgsqlCommand myCommand = new NpgsqlCommand(strSQL, this.bsConn);
                myCommand.Parameters.AddWithValue("sohd", pSOHD);
                blnReturn = Convert.ToBoolean(myCommand.ExecuteScalar());
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }
            return blnReturn;
        }

        public bool CheckDaIn(string pMaBN, string pMaKH, string pSoHD)
        {
            // Returns true when a live row (xoa NULL or 0) has any non-zero dain, so both 1 and 2
            // count. It has no date or period filter.
            bool blnReturn = false;
            try
            {
                string strSQL = "";
                strSQL += " SELECT EXISTS(";
                strSQL += " SELECT * FROM current.chungtu ";
                strSQL += " WHERE makh = :makh AND mabn = :mabn ";
                strSQL += "      AND sohd = :sohd ";
                strSQL += "      AND COALESCE(xoa,0) = 0 ";
                strSQL += "      AND COALESCE(dain,0) != 0";
                strSQL += " ) ";
                NpgsqlCommand myCommand = new NpgsqlCommand(strSQL, this.bsConn);
                myCommand.Parameters.AddWithValue("makh", pMaKH);
                myCommand.Parameters.AddWithValue("mabn", pMaBN);
                myCommand.Parameters.AddWithValue("sohd", pSoHD);
                blnReturn = Convert.ToBoolean(myCommand.ExecuteScalar());
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }
            return blnReturn;
        }
        public bool CheckDaThu(string sohd, DateTime ngaylap, string mabn, string maba, int noitru, int pThu)
        {
            // Checks for a live row on the same calendar day of ngaylap whose dathu equals pThu,
            // with NULL read as 0. pThu and the date parts are written into the text, and noitru
            // and xoa use plain equality, so NULLs there never match.
            bool blnReturn = false;
            try
            {
                string strSQL = " SELECT EXISTS( SELECT * FROM current.chungtu "
                                + " WHERE sohd = :sohd "
                                 + "       AND mabn = :mabn "
                                 + "       AND makh = :maba "
                                    + "       AND noitru = :noitru "
                                    + "       AND xoa = 0 "
                                     + "       AND coalesce(dathu, 0) = " + pThu
                                    + "      AND date_part('day',  ngaylap)= " + ngaylap.Day
                                    + "      AND date_part('month',ngaylap)= " + ngaylap.Month
                                    + "      AND date_part('year', ngaylap)= " + ngaylap.Year + @" "
                                 + " ) ";
                NpgsqlCommand myCommand = new NpgsqlCommand(strSQL, this.bsConn);
                myCommand.Parameters.AddWithValue("sohd", sohd);
                myCommand.Parameters.AddWithValue("mabn", mabn);
                myCommand.Parameters.AddWithValue("maba", maba);
                myCommand.Parameters.AddWithValue("noitru", noitru);
                blnReturn = Convert.ToBoolean(myCommand.ExecuteScalar());
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }
            return blnReturn;
        }

        public int CheckKhongIn(string sohd, DateTime ngaylap, string mabn, string maba, int noitru)
        {
            // Returns dain, with NULL read as 0, from the first matching row on that day. No
            // matching row makes ExecuteScalar return null, which Convert.ToInt16 turns into 0, so
            // "no row" and "dain 0" look the same.
            int intReturn = 0;
            try
            {
                string strSQL = "";
                strSQL += " SELECT coalesce(dain, 0) as dain FROM current.chungtu ";
                strSQL += " WHERE sohd = :sohd ";
                strSQL += "      AND mabn = :mabn ";
                strSQL += "      AND makh = :maba ";
                strSQL += "      AND noitru = :noitru ";
                strSQL += "      AND xoa = 0 ";
                strSQL += "      AND date_part('day',  ngaylap)= " + ngaylap.Day;
                strSQL += "      AND date_part('month',ngaylap)= " + ngaylap.Month;
                strSQL += "      AND date_part('year', ngaylap)= " + ngaylap.Year;
                NpgsqlCommand myCommand = new NpgsqlCommand(strSQL, this.bsConn);
                myCommand.Parameters.AddWithValue("sohd", sohd);
                myCommand.Parameters.AddWithValue("mabn", mabn);
                myCommand.Parameters.AddWithValue("maba", maba);
                myCommand.Parameters.AddWithValue("noitru", noitru);
                intReturn = Convert.ToInt16(myCommand.ExecuteScalar());
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }
            return intReturn;
        }

        public int CheckStatus(string sohd, DateTime ngaylap, string mabn, string maba, int noitru)
        {
            // Same lookup as CheckKhongIn but returns ttchinhtoa, with the same 0 result for a
            // missing row.
            int intReturn = 0;
            try
            {
                string strSQL = "";
                strSQL += " SELECT coalesce(ttchinhtoa, 0) as dangchinh FROM current.chungtu ";
                strSQL += " WHERE sohd = :sohd ";
                strSQL += "      AND mabn = :mabn ";
                strSQL += "      AND makh = :maba ";
                strSQL += "      AND noitru = :noitru ";
                strSQL += "      AND xoa = 0 ";
                strSQL += "      AND date_part('day',  ngaylap)= " + ngaylap.Day;
                strSQL += "      AND date_part('month',ngaylap)= " + ngaylap.Month;
                strSQL += "      AND date_part('year', ngaylap)= " + ngaylap.Year;
                NpgsqlCommand myCommand = new NpgsqlCommand(strSQL, this.bsConn);
                myCommand.Parameters.AddWithValue("sohd", sohd);
                myCommand.Parameters.AddWithValue("mabn", mabn);
                myCommand.Parameters.AddWithValue("maba", maba);
                myCommand.Parameters.AddWithValue("noitru", noitru);
                intReturn = Convert.ToInt16(myCommand.ExecuteScalar());
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }
            return intReturn;
        }

        /// <summary>
        /// Checks the tru kho.
        /// </summary>
        /// <param name="pUserIn">The p user in.</param>
        /// <param name="pSoHD">The p so HD.</param>
        /// <param name="pMaBN">The p ma BN.</param>
        /// <param name="pMaKH">The p ma KH.</param>
        /// <param name="pKhoCP">The p kho CP.</param>
        /// <param name="pThangKT">The p thang KT.</param>
        /// <param name="pNamKT">The p nam KT.</param>
        /// <param name="pThuoc">The p thuoc.</param>
        public void CheckTruKho(string pUserIn, string pSoHD, string pMaBN, string pMaKH, string pKhoCP, string pThangKT, string pNamKT, DataTable pThuoc)
        {
            // Moves each line's quantity from tamxuat into xuat and off toncuoi, then sets dain 1.
            // The guard is CheckDaIn, run outside the transaction, so a document already carrying
            // any non-zero dain is skipped and an empty transaction is committed.
            NpgsqlTransaction trans = bsConn.BeginTransaction();
            try
            {
                if (!CheckDaIn(pMaBN, pMaKH, pSoHD))
                {
                    foreach (DataRow dr in pThuoc.Rows)
                    {
                        double dblSoLuong = Convert.ToDouble("0" + dr["soluong"].ToString());
                        // Example: tamxuat 5, xuat 10, toncuoi 20 and a line of 2 become 3, 12 and
                        // 18. Amounts come from the caller's table, not from pshdxn.
                        CNTruKho(dr["tutruc"].ToString().Trim(), pKhoCP, dr["sohd"].ToString(), dr["mahh"].ToString(), dr["giavat"], dr["giaban"], dr["handung"].ToString(), dr["solo"].ToString(), dr["visa"].ToString(), dblSoLuong, pThangKT, pNamKT, trans);
                    }
                    setDaIn(pUserIn, pSoHD, pMaBN, pMaKH, pThangKT, pNamKT, trans);
                }
                trans.Commit();
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw ex;
            }
        }

        /// <summary>
        /// Checks the khong lay thuoc.
        /// </summary>
        /// <param name="pSoHD">The p so HD.</param>
        /// <param name="pMaBN">The p ma BN.</param>
        /// <param name="pMaKH">The p ma KH.</param>
        /// <param name="pKhoCP">The p kho CP.</param>
        /// <param name="pThangKT">The p thang KT.</param>
        /// <param name="pNamKT">The p nam KT.</param>
        /// <param name="pThuoc">The p thuoc.</param>
        public void CheckKhongLayThuoc(string pSoHD, string pMaBN, string pMaKH, string pKhoCP, string pThangKT, string pNamKT, DataTable pThuoc)
        {
            // Same guard as CheckTruKho, but each line only gives its tamxuat back, leaving xuat
            // and toncuoi alone, and the document is then marked dain 2.
            NpgsqlTransaction trans = bsConn.BeginTransaction();
            try
            {
                if (!CheckDaIn(pMaBN, pMaKH, pSoHD))
                {
                    foreach (DataRow dr in pThuoc.Rows)
                    {
                        double dblSoLuong = Convert.ToDouble("0" + dr["soluong"].ToString());
                        KhongLayThuoc(dr["tutruc"].ToString().Trim(), pKhoCP, dr["sohd"].ToString(), dr["mahh"].ToString(), dr["giavat"], dr["giaban"], dr["handung"].ToString(), dr["solo"].ToString(), dr["visa"].ToString(), dblSoLuong, pThangKT, pNamKT, trans);
                    }
                    setKhongLayThuoc(pSoHD, pMaBN, pMaKH, pThangKT, pNamKT, trans);
                }
                trans.Commit();
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw ex;
            }
        }

        /// <summary>
        /// Sets the da in.
        /// </summary>
        /// <param name="pUserIn">The p user in.</param>
        /// <param name="pSoHD">The p so HD.</param>
        /// <param name="pMaBN">The p ma BN.</param>
        /// <param name="pMaKH">The p ma KH.</param>
        /// <param name="pThangKT">The p thang KT.</param>
        /// <param name="pNamKT">The p nam KT.</param>
        /// <param name="pTrans">The p trans.</param>
        private void setDaIn(string pUserIn, string pSoHD, string pMaBN, string pMaKH, string pThangKT, string pNamKT, NpgsqlTransaction pTrans)
        {
            // Marks the header dain 1 with the user and server time, then marks the lines dain 1
            // under the same filter. Rows match only when sohd, mabn and makh (NULL taken as ''),
            // thangkt and namkt are equal and xoa is NULL or 0.
            string strSQL = "";
            strSQL = " update current.chungtu "
                    + " set    dain      =  :dain, "
                       + "    userin      =  :userin, "
                       + "    ngayin      =  :ngayin"
                       + @" where coalesce(sohd,'')  = :sohd
                         and coalesce(mabn,'') = :mabn
                         and coalesce(makh,'') = :makh
                         and thangkt = :thangkt
                         and namkt   = :namkt
                         and coalesce(xoa,0)     = 0 ";
            NpgsqlCommand myCommand = new NpgsqlCommand(strSQL, this.bsConn);
            myCommand.Parameters.AddWithValue("dain", 1);
            myCommand.Parameters.AddWithValue("userin", pUserIn);
            // getDateServer runs through GetOneValue, not on pTrans, and Convert.ToDateTime turns
            // the LOCALTIMESTAMP value into a DateTime.
            myCommand.Parameters.AddWithValue("ngayin", Convert.ToDateTime(this.getDateServer()));
            myCommand.Parameters.AddWithValue("sohd", pSoHD ?? "");
            myCommand.Parameters.AddWithValue("mabn", pMaBN ?? "");
            myCommand.Parameters.AddWithValue("makh", pMaKH ?? "");
            myCommand.Parameters.AddWithValue("thangkt", pThangKT ?? "");
            myCommand.Parameters.AddWithValue("namkt", pNamKT ?? "");
            myCommand.Transaction = pTrans;
            myCommand.ExecuteNonQuery();

            string strSQLPSHD = "";
            strSQLPSHD = " update current.pshdxn "
                    + " set    dain      =  1"
                       + @" where coalesce(sohd,'')  = :sohd
                         and coalesce(mabn,'') = :mabn
                         and coalesce(makh,'') = :makh
                         and thangkt = :thangkt
                         and namkt   = :namkt
                         and coalesce(xoa,0)     = 0 ";
            ExecuteParams(strSQLPSHD, pTrans, Par("sohd", pSoHD ?? ""), Par("mabn", pMaBN ?? ""), Par("makh", pMaKH ?? ""), Par("thangkt", pThangKT ?? ""), Par("namkt", pNamKT ?? ""));
        }

        /// <summary>
        /// Sets the khong lay thuoc.
        /// </summary>
        /// <param name="pSoHD">The p so HD.</param>
        /// <param name="pMaBN">The p ma BN.</param>
        /// <param name="pMaKH">The p ma KH.</param>
        /// <param name="pThangKT">The p thang KT.</param>
        /// <param name="pNamKT">The p nam KT.</param>
        /// <param name="pTrans">The p trans.</param>
        private void setKhongLayThuoc(string pSoHD, string pMaBN, string pMaKH, string pThangKT, string pNamKT, NpgsqlTransaction pTrans)
        {
            // Sets dain 2 on the header and the lines, but only where dain is still NULL or 0, so
            // rows already at 1 are left unchanged.
            string strSQL = "";
            strSQL = " update current.chungtu "
                    + " set    dain      =  2"
                       + @" where coalesce(sohd,'')  = :sohd
                         and coalesce(mabn,'') = :mabn
                         and coalesce(makh,'') = :makh
                         and thangkt = :thangkt
                         and namkt   = :namkt
                         and coalesce(dain,0)   = 0
                         and coalesce(xoa,0)     = 0 ";
            ExecuteParams(strSQL, pTrans, Par("sohd", pSoHD ?? ""), Par("mabn", pMaBN ?? ""), Par("makh", pMaKH ?? ""), Par("thangkt", pThangKT ?? ""), Par("namkt", pNamKT ?? ""));

            string strSQLPSHD = "";
            strSQLPSHD = " update current.pshdxn "
                    + " set    dain      =  2"
                       + @" where coalesce(sohd,'')  = :sohd
                         and coalesce(mabn,'') = :mabn
                         and coalesce(makh,'') = :makh
                         and thangkt = :thangkt
                         and namkt   = :namkt
                         and coalesce(dain,0)   = 0
                         and coalesce(xoa,0)     = 0 ";
            ExecuteParams(strSQLPSHD, pTrans, Par("sohd", pSoHD ?? ""), Par("mabn", pMaBN ?? ""), Par("makh", pMaKH ?? ""), Par("thangkt", pThangKT ?? ""), Par("namkt", pNamKT ?? ""));
        }

        /// <summary>
        /// CNs the tru kho.
        /// </summary>
        /// <param name="pMaTT">The p ma TT.</param>
        /// <param name="pKhoCP">The p kho CP.</param>
        /// <param name="pSoHD">The p so HD.</param>
        /// <param name="pMahh">The p mahh.</param>
        /// <param name="pGiaVat">The p gia vat.</param>
        /// <param name="pGiaXuat">The p gia xuat.</param>
        /// <param name="pHandung">The p handung.</param>
        /// <param name="pSoLo">The p so lo.</param>
        /// <param name="pVisa">The p visa.</param>
        /// <param name="pSoLuong">The p so luong.</param>
        /// <param name="pThangKT">The p thang KT.</param>
        /// <param name="pNamKT">The p nam KT.</param>
        /// <param name="pTrans">The p trans.</param>
        private void CNTruKho(string pMaTT, string pKhoCP, string pSoHD, string pMahh, object pGiaVat, object pGiaXuat, string pHandung
                        , string pSoLo, string pVisa, object pSoLuong, string pThangKT, string pNamKT, NpgsqlTransaction pTrans)
        {
            // Moves an amount from tamxuat into xuat and off toncuoi. Unlike CNTonKho, it matches
            // solo too, so only the given solo changes.
            string strSQL = "";
            NpgsqlParameter parKho;
            // A blank pMaTT selects a khocp row whose madv is NULL or a single space; this
            // coalesces to ' ', not to '' as CNTonKho does. Otherwise upper(madv) must equal pMaTT
            // in upper case, which is not trimmed here, and khocp is not checked.
            if (pMaTT.Trim().Equals(""))
            {
                strSQL = " update current.pstonkho "
                          + " set    tamxuat      =  coalesce(tamxuat,0)    - (:soluong)"
                             + ",   xuat      =  coalesce(xuat,0)    + (:soluong)"
                             + ",   toncuoi      =  coalesce(toncuoi,0)    - (:soluong)"
                          + @" where mahh  = :mahh
                            and giavat   =  :giavat
                            and giaxuat  =  :giaxuat
                            and coalesce(handung,'') = :handung
                            and coalesce(solo,'') = :solo
                            and thangkt = :thangkt
                            and namkt   = :namkt
                            and coalesce(xoa,0)     = 0
                            and upper(khocp)   = :khocp
                            and coalesce(madv,' ') = ' ' ";
                parKho = Par("khocp", pKhoCP.ToUpper());
            }
            else
            {
                strSQL = " update current.pstonkho "
                          + " set    tamxuat      =  coalesce(tamxuat,0)    - (:soluong)"
                             + ",   xuat      =  coalesce(xuat,0)    + (:soluong)"
                             + ",   toncuoi      =  coalesce(toncuoi,0)    - (:soluong)"
                          + @" where mahh  = :mahh
                            and giavat   =  :giavat
                            and giaxuat  =  :giaxuat
                            and coalesce(handung,'') = :handung
                            and coalesce(solo,'') = :solo
                            and thangkt = :thangkt
                            and namkt   = :namkt
                            and coalesce(xoa,0)     = 0
                            and upper(madv)   = :madv";
                parKho = Par("madv", pMaTT.ToUpper());
            }
            ExecuteParams(strSQL, pTrans, Par("soluong", pSoLuong), Par("mahh", pMahh ?? ""), Par("giavat", pGiaVat), Par("giaxuat", pGiaXuat),
                Par("handung", pHandung ?? ""), Par("solo", pSoLo ?? ""), Par("thangkt", pThangKT ?? ""), Par("namkt", pNamKT ?? ""), parKho);
        }

        /// <summary>
        /// Ns the khong lay thuoc.
        /// </summary>
        /// <param name="pMaTT">The p ma TT.</param>
        /// <param name="pKhoCP">The p kho CP.</param>
        /// <param name="pSoHD">The p so HD.</param>
        /// <param name="pMahh">The p mahh.</param>
        /// <param name="pGiaVat">The p gia vat.</param>
        /// <param name="pGiaXuat">The p gia xuat.</param>
        /// <param name="pHandung">The p handung.</param>
        /// <param name="pSoLo">The p so lo.</param>
        /// <param name="pVisa">The p visa.</param>
        /// <param name="pSoLuong">The p so luong.</param>
        /// <param name="pThangKT">The p thang KT.</param>
        /// <param name="pNamKT">The p nam KT.</param>
        /// <param name="pTrans">The p trans.</param>
        private void KhongLayThuoc(string pMaTT, string pKhoCP, string pSoHD, string pMahh, object pGiaVat, object pGiaXuat, string pHandung
                        , string pSoLo, string pVisa, object pSoLuong, string pThangKT, string pNamKT, NpgsqlTransaction pTrans)
        {
            // Gives back a line's tamxuat without touching xuat or toncuoi, using the same row
            // filters as CNTruKho.
            string strSQL = "";
            NpgsqlParameter parKho;
            if (pMaTT.Trim().Equals(""))
            {
                strSQL = " update current.pstonkho "
                          + " set    tamxuat      =  coalesce(tamxuat,0)    - (:soluong)"
                          + @" where mahh  = :mahh
                            and giavat   =  :giavat
                            and giaxuat  =  :giaxuat
                            and coalesce(handung,'') = :handung
                            and coalesce(solo,'') = :solo
                            and thangkt = :thangkt
                            and namkt   = :namkt
                            and coalesce(xoa,0)     = 0
                            and upper(khocp)   = :khocp
                            and coalesce(madv,' ') = ' ' ";
                parKho = Par("khocp", pKhoCP.ToUpper());
            }
            else
            {
                strSQL = " update current.pstonkho "
                          + " set    tamxuat      =  coalesce(tamxuat,0)    - (:soluong)"
                          + @" where mahh  = :mahh
                            and giavat   =  :giavat
                            and giaxuat  =  :giaxuat
                            and coalesce(handung,'') = :handung
                            and coalesce(solo,'') = :solo
                            and thangkt = :thangkt
                            and namkt   = :namkt
                            and coalesce(xoa,0)     = 0
                            and upper(madv)   = :madv";
                parKho = Par("madv", pMaTT.ToUpper());
            }
            ExecuteParams(strSQL, pTrans, Par("soluong", pSoLuong), Par("mahh", pMahh ?? ""), Par("giavat", pGiaVat), Par("giaxuat", pGiaXuat),
                Par("handung", pHandung ?? ""), Par("solo", pSoLo ?? ""), Par("thangkt", pThangKT ?? ""), Par("namkt", pNamKT ?? ""), parKho);
        }

        /// <summary>
        /// Sets the dang chinh.
        /// </summary>
        /// <param name="pSoHD">The p so HD.</param>
        /// <param name="pMaBN">The p ma BN.</param>
        /// <param name="pMaKH">The p ma KH.</param>
        /// <param name="pDangChinh">The p dang chinh.</param>
        public void setDangChinh(string pSoHD, string pMaBN, string pMaKH, int pDangChinh)
        {
            // Sets ttchinhtoa on every live header with this sohd, mabn and makh in any period,
            // without a transaction. pDangChinh is written into the text as an integer.
            string strSQL = "";
            strSQL = " update current.chungtu "
                    + " set    ttchinhtoa      =  " + pDangChinh
                       + @" where coalesce(sohd,'')  = :sohd
                         and coalesce(mabn,'') = :mabn
                         and coalesce(makh,'') = :makh
                         and coalesce(xoa,0)     = 0 ";
            ExecuteParams(strSQL, null, Par("sohd", pSoHD ?? ""), Par("mabn", pMaBN ?? ""), Par("makh", pMaKH ?? ""));
        }

        /// <summary>
        /// Checks the dang chinh.
        /// </summary>
        /// <param name="pSoHD">The p so HD.</param>
        /// <param name="pMaBN">The p ma BN.</param>
        /// <param name="pMaKH">The p ma KH.</param>
        /// <returns></returns>
        public int checkDangChinh(string pSoHD, string pMaBN, string pMaKH)
        {
            // Returns ttchinhtoa for the live, noitru-0 header. With "0" + value, a missing row
            // (null) gives "0", which is 0, and 1 gives "01", which is 1.
            int intReturn = 0;
            try
            {
                string strSQL = "";
                strSQL += " SELECT coalesce(ttchinhtoa, 0) as dangchinh FROM current.chungtu ";
                strSQL += " WHERE sohd = :sohd ";
                strSQL += "      AND mabn = :mabn ";
                strSQL += "      AND makh = :maba ";
                strSQL += "      AND coalesce(noitru,0) = 0 ";
                strSQL += "      AND coalesce(xoa,0) = 0 ";
                NpgsqlCommand myCommand = new NpgsqlCommand(strSQL, this.bsConn);
                myCommand.Parameters.AddWithValue("sohd", pSoHD);
                myCommand.Parameters.AddWithValue("mabn", pMaBN);
                myCommand.Parameters.AddWithValue("maba", pMaKH);
                intReturn = Convert.ToInt16("0" + myCommand.ExecuteScalar()?.ToString());
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }
            return intReturn;
        }

        /// <summary>
        /// Checks the da in.
        /// </summary>
        /// <param name="pSoHD">The p so HD.</param>
        /// <param name="pMaBN">The p ma BN.</param>
        /// <param name="pMaKH">The p ma KH.</param>
        /// <returns></returns>
        public int checkDaIn(string pSoHD, string pMaBN, string pMaKH)
        {
            // Returns the dain value itself (0, or whatever was stored, such as 1 or 2) for the
            // live, noitru-0 header; checkPhucHoiToa acts only when it is 2.
            int intReturn = 0;
            try
            {
                string strSQL = "";
                strSQL += " SELECT coalesce(dain, 0) as dain FROM current.chungtu ";
                strSQL += " WHERE sohd = :sohd ";
                strSQL += "      AND mabn = :mabn ";
                strSQL += "      AND makh = :maba ";
                strSQL += "      AND coalesce(noitru,0) = 0 ";
                strSQL += "      AND coalesce(xoa,0) = 0 ";
                NpgsqlCommand myCommand = new NpgsqlCommand(strSQL, this.bsConn);
                myCommand.Parameters.AddWithValue("sohd", pSoHD);
                myCommand.Parameters.AddWithValue("mabn", pMaBN);
                myCommand.Parameters.AddWithValue("maba", pMaKH);
                intReturn = Convert.ToInt16("0" + myCommand.ExecuteScalar()?.ToString());
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }
            return intReturn;
        }

        /// <summary>
        /// Gets the hang hoa ton cuoi.
        /// </summary>
        /// <param name="pMaTT">The p ma TT.</param>
        /// <param name="pThangkt">The p thangkt.</param>
        /// <param name="pNamkt">The p namkt.</param>
        /// <param name="pMaHH">The p ma HH.</param>
        /// <param name="pKhoCP">The p kho CP.</param>
        /// <param name="pGiaVat">The p gia vat.</param>
        /// <param name="pGiaXuat">The p gia xuat.</param>
        /// <param name="pHandung">The p handung.</param>
        /// <param name="pSoLo">The p so lo.</param>
        /// <param name="pVisa">The p visa.</param>
        /// <param name="pSoLuong">The p so luong.</param>
        /// <returns></returns>
        private double getHangHoaTonCuoi(string pMaTT, string pThangkt, string pNamkt, string pMaHH, string pKhoCP, object pGiaVat, object pGiaXuat, string pHandung, string pSoLo
                                , string pVisa, object pSoLuong)
        {
            // Returns the amount still free for one lot, computed as sum(tondau+nhap-xuat) minus
            // sum(tamxuat). Example: 10 + 5 − 3 − 4 = 8. The lot is chosen by price, handung and
            // solo together with a khocp row (madv empty) or a madv code.
            string strSQL = "";
            NpgsqlParameter parKho;
            if (pMaTT.Trim().Equals(""))
            {
                strSQL = " select sum(tondau+nhap-xuat) - sum(coalesce(tamxuat,0)) as toncuoi "
                          + " from current.pstonkho "
                          + @" where mahh  = :mahh
                            and giaxuat  =  :giaxuat
                            and coalesce(handung,'') = :handung
                            and coalesce(solo,'') = :solo
                            and thangkt = :thangkt
                            and namkt   = :namkt
                            and khocp = :khocp
                            and coalesce(madv, '') = ''
                             and xoa = 0
                            and uutien != '2'
                          group by mahh ";
                parKho = Par("khocp", pKhoCP ?? "");
            }
            else
            {
                strSQL = " select sum(tondau+nhap-xuat) - sum(coalesce(tamxuat,0)) as toncuoi "
                          + " from current.pstonkho "
                          + @" where mahh  = :mahh
                            and giaxuat  =  :giaxuat
                            and coalesce(handung,'') = :handung
                            and coalesce(solo,'') = :solo
                            and thangkt = :thangkt
                            and namkt   = :namkt
                            and coalesce(madv, '') = :madv
                             and xoa = 0
                            and uutien != '2'
                          group by mahh ";
                parKho = Par("madv", pMaTT ?? "");
            }
            // mahh is trimmed and stripped of apostrophes before binding. The giavat argument is
            // not part of this filter.
            object objTonCuoi = GetOneValueParams(strSQL, null, Par("mahh", pMaHH.Trim().Replace("'", "")), Par("giaxuat", pGiaXuat),
                Par("handung", pHandung ?? ""), Par("solo", pSoLo ?? ""), Par("thangkt", pThangkt ?? ""), Par("namkt", pNamkt ?? ""), parKho);
            return Convert.ToDouble(objTonCuoi?.ToString() != "" ? objTonCuoi : 0);
        }

        /// <summary>
        /// Checks the phuc hoi toa.
        /// </summary>
        /// <param name="pSoHD">The p so HD.</param>
        /// <param name="pMaBN">The p ma BN.</param>
        /// <param name="pMaKH">The p ma KH.</param>
        /// <param name="pKhoCP">The p kho CP.</param>
        /// <param name="pThangKT">The p thang KT.</param>
        /// <param name="pNamKT">The p nam KT.</param>
        /// <param name="pThuoc">The p thuoc.</param>
        public void checkPhucHoiToa(string pSoHD, string pMaBN, string pMaKH, string pKhoCP, string pThangKT, string pNamKT, DataTable pThuoc)
        {
            // Reverses CheckKhongLayThuoc: only when checkDaIn returns 2, each line's quantity is
            // reserved again in tamxuat and dain goes from 2 back to 0. The check runs outside the
            // transaction.
            NpgsqlTransaction trans = bsConn.BeginTransaction();
            try
            {
                if (checkDaIn(pSoHD, pMaBN, pMaKH) == 2)
                {
                    foreach (DataRow dr in pThuoc.Rows)
                    {
                        double dblSoLuong = Convert.ToDouble("0" + dr["soluong"].ToString());
                        PhucHoiToaThuoc(dr["tutruc"].ToString().Trim(), pKhoCP, dr["sohd"].ToString(), dr["mahh"].ToString(), dr["giavat"], dr["giaban"], dr["handung"].ToString(), dr["solo"].ToString(), dr["visa"].ToString(), dblSoLuong, pThangKT, pNamKT, trans);
                    }
                    setPhucHoiToaThuoc(pSoHD, pMaBN, pMaKH, pThangKT, pNamKT, trans);
                }
                trans.Commit();
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw ex;
            }
        }

        /// <summary>
        /// Sets the phuc hoi toa thuoc.
        /// </summary>
        /// <param name="pSoHD">The p so HD.</param>
        /// <param name="pMaBN">The p ma BN.</param>
        /// <param name="pMaKH">The p ma KH.</param>
        /// <param name="pThangKT">The p thang KT.</param>
        /// <param name="pNamKT">The p nam KT.</param>
        /// <param name="pTrans">The p trans.</param>
        private void setPhucHoiToaThuoc(string pSoHD, string pMaBN, string pMaKH, string pThangKT, string pNamKT, NpgsqlTransaction pTrans)
        {
            // Resets dain to 0 only on rows currently at 2, so a document at dain 1 is left
            // unchanged.
            string strSQL = "";
            strSQL = " update current.chungtu "
                    + " set    dain      =  0"
                       + @" where coalesce(sohd,'')  = :sohd
                         and coalesce(mabn,'') = :mabn
                         and coalesce(makh,'') = :makh
                         and thangkt = :thangkt
                         and namkt   = :namkt
                         and coalesce(dain,0)   = 2
                         and coalesce(xoa,0)     = 0 ";
            ExecuteParams(strSQL, pTrans, Par("sohd", pSoHD ?? ""), Par("mabn", pMaBN ?? ""), Par("makh", pMaKH ?? ""), Par("thangkt", pThangKT ?? ""), Par("namkt", pNamKT ?? ""));

            string strSQLPSHD = "";
            strSQLPSHD = " update current.pshdxn "
                    + " set    dain      =  0"
                       + @" where coalesce(sohd,'')  = :sohd
                         and coalesce(mabn,'') = :mabn
                         and coalesce(makh,'') = :makh
                         and thangkt = :thangkt
                         and namkt   = :namkt
                         and coalesce(dain,0)   = 2
                         and coalesce(xoa,0)     = 0 ";
            ExecuteParams(strSQLPSHD, pTrans, Par("sohd", pSoHD ?? ""), Par("mabn", pMaBN ?? ""), Par("makh", pMaKH ?? ""), Par("thangkt", pThangKT ?? ""), Par("namkt", pNamKT ?? ""));
        }

        /// <summary>
        /// Phucs the hoi toa thuoc.
        /// </summary>
        /// <param name="pMaTT">The p ma TT.</param>
        /// <param name="pKhoCP">The p kho CP.</param>
        /// <param name="pSoHD">The p so HD.</param>
        /// <param name="pMahh">The p mahh.</param>
        /// <param name="pGiaVat">The p gia vat.</param>
        /// <param name="pGiaXuat">The p gia xuat.</param>
        /// <param name="pHandung">The p handung.</param>
        /// <param name="pSoLo">The p so lo.</param>
        /// <param name="pVisa">The p visa.</param>
        /// <param name="pSoLuong">The p so luong.</param>
        /// <param name="pThangKT">The p thang KT.</param>
        /// <param name="pNamKT">The p nam KT.</param>
        /// <param name="pTrans">The p trans.</param>
        private void PhucHoiToaThuoc(string pMaTT, string pKhoCP, string pSoHD, string pMahh, object pGiaVat, object pGiaXuat, string pHandung
                        , string pSoLo, string pVisa, object pSoLuong, string pThangKT, string pNamKT, NpgsqlTransaction pTrans)
        {
            // Adds the amount back into tamxuat with the same filters as KhongLayThuoc, except the
            // madv branch compares the stored madv without upper-casing it against pMaTT in upper
            // case.
            string strSQL = "";
            NpgsqlParameter parKho;
            if (pMaTT.Trim().Equals(""))
            {
                strSQL = " update current.pstonkho "
                          + " set    tamxuat      =  coalesce(tamxuat,0)    + (:soluong)"
                          + @" where mahh  = :mahh
                            and giavat   =  :giavat
                            and giaxuat  =  :giaxuat
                            and coalesce(handung,'') = :handung
                            and coalesce(solo,'') = :solo
                            and thangkt = :thangkt
                            and namkt   = :namkt
                            and coalesce(xoa,0)     = 0
                            and upper(khocp)   = :khocp
                            and coalesce(madv,' ') = ' ' ";
                parKho = Par("khocp", pKhoCP.ToUpper());
            }
            else
            {
                strSQL = " update current.pstonkho "
                          + " set    tamxuat      =  coalesce(tamxuat,0)    + (:soluong)"
                          + @" where mahh  = :mahh
                            and giavat   =  :giavat
                            and giaxuat  =  :giaxuat
                            and coalesce(handung,'') = :handung
                            and coalesce(solo,'') = :solo
                            and thangkt = :thangkt
                            and namkt   = :namkt
                            and coalesce(xoa,0)     = 0
                            and coalesce(madv,'') = :madv ";
                parKho = Par("madv", pMaTT.ToUpper());
            }
            ExecuteParams(strSQL, pTrans, Par("soluong", pSoLuong), Par("mahh", pMahh ?? ""), Par("giavat", pGiaVat), Par("giaxuat", pGiaXuat),
                Par("handung", pHandung ?? ""), Par("solo", pSoLo ?? ""), Par("thangkt", pThangKT ?? ""), Par("namkt", pNamKT ?? ""), parKho);
        }

        /// <summary>
        /// Lấy danh sách can lam sang
        /// </summary>
        /// <returns></returns>
        public DataTable getCanLamSang()
        {
            // Reads the thongtu37 setting with a plain Convert.ToInt16, so an empty setting throws
            // FormatException instead of reading as 0. 0 keeps iTT37 at 0, and any other number
            // sets it to 1.
            string strSQL = "";
            int iTT37 = 0;
            if (Convert.ToInt16(ClsThamSo.GetThamSo("thongtu37")) == 0)
                iTT37 = 0;
            else
                iTT37 = 1;
            DataTable dtData = new DataTable();
            try
            {
                strSQL = "";
                // The diengiai label combines the store code in brackets with the dmkhocls text;
                // || with NULL makes the label NULL when kho has no match there.
                strSQL += " SELECT dm.macls, dm.tencls, dm.dvt, dm.kho, '[' || dm.kho || '] ' || kls.diengiai as diengiai ";
                strSQL += " FROM current.dmcls dm ";
                strSQL += "     LEFT JOIN current.dmkhocls kls ON dm.kho = kls.kho ";
                strSQL += " WHERE COALESCE(dm.tt37, 0) = " + iTT37;
                strSQL += "     AND COALESCE(dm.macha, '') = '' ";
                strSQL += "     AND COALESCE(dm.sudung, 0) = 1 ";
                strSQL += " ORDER BY dm.kho, dm.macls ";
                dtData = this.getTable(strSQL);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dtData;
        }

        /// <summary>
        /// Lấy danh sách các loại bệnh
        /// Lấy các loại icd theo các mã
        /// </summary>
        /// <returns></returns>
        public DataTable getICD(string macls)
        {
            // Lists the ICD codes not yet configured for macls, with the group and part labels.
            // lpad pads manhom to 3 and maphan to 2 with leading spaces, and cuts longer codes to
            // that length, so 'A1' becomes "[ A1] " and 'ABCD' becomes "[ABC] ".
            string strSQL = "";
            DataTable dtData = new DataTable();
            try
            {
                strSQL = "";
                strSQL += " SELECT icd.maicd,icd.tenviet,icd.manhom,";
                strSQL += "        ('[' || lpad(icd.manhom,3,' ') || '] ' || nhomicd.tennhom) AS tennhom, ";
                strSQL += "        nhomicd.maphan, ";
                strSQL += "        ('[' || lpad(nhomicd.maphan,2,' ') || '] ' || phanicd.tenphan) AS tenphan ";
                strSQL += " FROM   CURRENT.dmicd icd ";
                strSQL += "        LEFT JOIN CURRENT.dmnhomicd nhomicd ON icd.manhom = nhomicd.manhom ";
                strSQL += "        LEFT JOIN CURRENT.dmphanicd phanicd ON nhomicd.maphan = phanicd.maphan ";
                // With NOT IN, a NULL maicd anywhere in the subquery makes every comparison
                // unknown and the list comes back empty.
                strSQL += " WHERE  icd.maicd NOT IN ";
                strSQL += "        ( ";
                strSQL += "              SELECT maicd ";
                strSQL += "              FROM current.cauhinh_cls_icd ";
                strSQL += "              WHERE macls = :macls";
                strSQL += "        ) ";
                strSQL += " ORDER  BY nhomicd.maphan,icd.manhom,icd.maicd ";

                dtData = this.GetTableParams(strSQL, null, Par("macls", macls ?? ""));
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dtData;
        }

        /// <summary>
        /// Lấy danh sách các loại bệnh
        /// Lấy các loại icd theo các mã
        /// </summary>
        /// <returns></returns>
        public DataTable getCauHinh(string macls)
        {
            // Returns the codes already configured for macls with the same labels as getICD, so
            // the two lists are complementary. The LEFT JOINs keep a configured code missing from
            // dmicd, with NULL names.
            string strSQL = "";
            DataTable dtData = new DataTable();
            try
            {
                strSQL = "";
                strSQL += " SELECT \tch.maicd,icd.tenviet,icd.manhom, ";
                strSQL += "         ('[' || lpad(icd.manhom,3,' ') || '] ' || nhomicd.tennhom) AS tennhom, ";
                strSQL += " nhomicd.maphan, ";
                strSQL += " ('[' || lpad(nhomicd.maphan,2,' ') || '] ' || phanicd.tenphan) AS tenphan ";
                strSQL += " FROM\t   current.cauhinh_cls_icd ch ";
                strSQL += " LEFT JOIN current.dmicd icd ON COALESCE(ch.maicd,'') = icd.maicd ";
                strSQL += " LEFT JOIN current.dmnhomicd nhomicd ON icd.manhom = nhomicd.manhom ";
                strSQL += "         LEFT JOIN current.dmphanicd phanicd ON nhomicd.maphan = phanicd.maphan ";
                strSQL += " WHERE   ch.macls = :macls";
                strSQL += " ORDER BY nhomicd.maphan,icd.manhom,ch.maicd ";

                dtData = this.GetTableParams(strSQL, null, Par("macls", macls ?? ""));
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dtData;
        }

        /// <summary>
        /// Update cấu hình cls mã bệnh
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="macls"></param>
        public void updateCauHinh(DataTable dt, string macls)
        {
            // Replaces the whole configuration for macls: all its rows are deleted, then one row
            // is inserted per row of dt. An empty dt leaves macls with no codes, and a maicd
            // repeated in dt is inserted as many times as it appears.
            string strDelCauHinh = @" DELETE FROM current.cauhinh_cls_icd WHERE macls = :macls ";
            string strInsCauHinh = @" INSERT INTO current.cauhinh_cls_icd (macls,maicd) VALUES (:macls,:maicd)";
            try
            {
                this.trans = this.bsConn.BeginTransaction();
                // The delete and every insert run on the same this.trans, so the old set reappears
                // if any insert fails with an NpgsqlException.
                this.ExecuteNonQuery(this.trans, CommandType.Text, strDelCauHinh, new NpgsqlParameter("macls", macls));
                foreach (DataRow dr in dt.Rows)
                {
                    // A 2×2 array of name and value pairs for CreateParameters.ParamArray; only
                    // the maicd slot changes per row.
                    object[,] objKeys = { { "macls", macls }, { "maicd", "" } };
                    objKeys[1, 1] = dr["maicd"].ToString();
                    ExecuteNonQuery(this.trans, CommandType.Text, strInsCauHinh, CreateParameters.ParamArray(objKeys));
                }
                this.trans.Commit();
            }
            catch (NpgsqlException ex)
            {
                // Only NpgsqlException reaches this Rollback; other exception types go straight to
                // the finally block, where Dispose is called on the uncommitted transaction.
                this.trans.Rollback();
                throw ex;
            }
            finally
            {
                this.trans.Dispose();
            }
        }

        /// <summary>
        /// Kiểm tra bảng hệ thống tồn tại hày không
        /// </summary>
        /// <param name="pSQL"></param>
        /// <returns></returns>
        public bool checkTableExists(string pSQL)
        {
            try
            {
                using (NpgsqlCommand cmd = new NpgsqlCommand(pSQL, this.bsConn))
                {
                    cmd.ExecuteScalar();
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Runs the given statement on the connection without a transaction.
        /// </summary>
        public void insertTable(string pSQL)
        {
            try
            {
                using (NpgsqlCommand cmd = new NpgsqlCommand(pSQL, this.bsConn))
                {
                    cmd.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Nguoi dung khong duoc phep thao tac du lieu trong ngay khoa
        /// </summary>
        /// <param name="pngay"></param>
        /// <returns></returns>
        public bool checkKhoaNgay(int pngay)
        {
            // pngay is a year-month-day integer. pngay / 100 % 100 keeps the two month digits,
            // formatted "00" so month 3 becomes "03", and pngay / 10000 leaves the year digits.
            // Both are passed to CheckKhoaNgay with the full value.
            return CheckKhoaNgay(pngay, (pngay / 100 % 100).ToString("00"), (pngay / 10000).ToString());
        }

        #endregion
        #region View Business
        #endregion


    }
}
