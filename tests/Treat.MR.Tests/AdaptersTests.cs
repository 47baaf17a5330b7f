/*
 * Runs Adapters.Instance against a database seeded by the constructor with one record,
 * BN01/BA01/KB01 in unit K01, the patient type BHYT, two drugs and three TH01 lots for period
 * 12/2026. L1 and L2 sit in store KHO1 with 4 and 10 units, and T1 holds 3 under madv TT1. The
 * helpers build detail tables through AddHangHoaSoNgayUong, save or edit document HD001, and read
 * pstonkho columns by lot. Each test then checks how lot splitting, the tamxuat, xuat and toncuoi
 * counts, status flags and lookups respond.
 */
using System;
using System.Collections;
using System.Data;
using System.Linq;
using Npgsql;
using Treat.MR.Classes;
using Xunit;

namespace Treat.MR.Tests
{
    /// <summary>
    /// ThucThi, GiaTri and DatThamSo are called unqualified, so they come from CsdlThu.
    /// </summary>
    public class AdaptersTests : CsdlThu
    {
        /// <summary>
        /// These values match the seeded pstonkho rows, so lot lookups with them find L1, L2 and
        /// T1.
        /// </summary>
        private const string THANG = "12", NAM = "2026", KHO = "KHO1";
        private static readonly DateTime NGAY = new DateTime(2026, 12, 14);
        /// <summary>
        /// Holds Adapters.Instance, and HamDungChung checks that every read of Instance gives this
        /// same object.
        /// </summary>
        private readonly Adapters ad;

        /// <summary>
        /// xUnit creates a new instance for each test, so this seed runs before every test method.
        /// </summary>
        public AdaptersTests()
        {
            ad = Adapters.Instance;
            // Seeds L1 with handung 01/2027 and giaxuat 1100, and L2 with handung 01/2028 and
            // giaxuat 1200, both with giavat 1000 in KHO1. T1 has no store and belongs to madv
            // TT1. BHYT maps to KHO1 with flag 0 and to KHO2 with flag 1. TH01 has thuock 1 and
            // TH02 has thuock 0.
            ThucThi(@"INSERT INTO current.dmbenhnhan VALUES ('BN01', 'Nguyễn Văn', 'An', '1990-05-02', 1, 'Huế');
                INSERT INTO current.dmdonvi VALUES ('K01', 'Khoa Nội');
                INSERT INTO current.dmhsba VALUES ('HS01', 'Nội khoa');
                INSERT INTO current.bnnoitru (mabn, maba, makb, thangkt, namkt, madv, mahsba, ravien)
                    VALUES ('BN01', 'BA01', 'KB01', '12', '2026', 'K01', 'HS01', 0);
                INSERT INTO current.psdangky VALUES ('BN01', 'BA01', 'KB01', 3, 2);
                INSERT INTO current.dmnhanvien VALUES ('NV01', 'Trần Thị', 'Bình');
                INSERT INTO current.dmdoituong VALUES ('BHYT', 'Bảo hiểm y tế');
                INSERT INTO current.dmkhocp VALUES ('KHO1', 'KHO', 'Kho lẻ ngoại trú', 1, 0), ('KHO2', 'KHO', 'Kho nội trú', 0, 0);
                INSERT INTO current.dmdoituongkhocp VALUES ('BHYT', 'KHO1', 0), ('BHYT', 'KHO2', 1);
                INSERT INTO current.dmthuoc (mahh, tenhh, tenhc, hamluong, dvt, thuock) VALUES
                    ('TH01', 'Paracetamol', 'Acetaminophen', '500mg', 'Viên', 1), ('TH02', 'Ibuprofen', 'Ibuprofen', '400mg', 'Viên', 0);
                INSERT INTO current.dmkho VALUES ('KHO1', 'TH01', 1);
                INSERT INTO current.pstonkho (khocp, madv, mahh, thangkt, namkt, handung, solo, giavat, giaxuat, giabhyt, tondau, toncuoi) VALUES
                    ('KHO1', NULL, 'TH01', '12', '2026', '01/2027', 'L1', 1000, 1100, 1050, 4, 4),
                    ('KHO1', NULL, 'TH01', '12', '2026', '01/2028', 'L2', 1000, 1200, 1050, 10, 10),
                    (NULL, 'TT1', 'TH01', '12', '2026', '01/2027', 'T1', 1000, 1100, 1050, 3, 3);");
        }

        #region Helpers
        private DataTable ChiTietMoi()
        {
            // Empty keys and zeros ask for no saved document, and the tests use the result as an
            // empty table with the detail columns, adding rows to it.
            return ad.getChungTuDetail("", "", "", 0, 0);
        }

        private DataTable KeThuoc(double pSoLuong, string pMaTT = "")
        {
            // Draws pSoLuong units of TH01 from the lots GetCacLoHangHoa returns. An empty pMaTT
            // gives L1 and L2, and TT1 gives T1. Each call raises tamxuat on the lots it draws
            // from, and later calls see the new counts.
            DataTable vChiTiet = ChiTietMoi();
            ad.AddHangHoaSoNgayUong(false, "", NGAY, "HD001", "BA01", "", 0, "TH01", pSoLuong, "Ngày 2 lần",
                ad.GetCacLoHangHoa(THANG, NAM, "TH01", KHO, pMaTT), vChiTiet, KHO, 1, THANG, NAM, pMaTT);
            return vChiTiet;
        }

        private void LuuToa(DataTable pChiTiet, string pSoHD = "HD001")
        {
            // Saves with total 2300 and thanhtoan TM, while SuaToa uses 3300 and CK, and tests
            // read thanhtoan to tell whether an edit was kept.
            ad.insertToaThuoc("1", 0, pSoHD, NGAY, NGAY, "xbb", "BN01", "BA01", "BHYT", "NV01", "K01", 0, "A00",
                "Tả", "", "", 2300, 0, 1, "", "MAY1", "WIN1", THANG, NAM, "", pChiTiet, KHO, "KHO", "TMN", NGAY.AddHours(9),
                2, 0, "", 2100, "TM", "", "", "", "", "");
        }

        private void SuaToa(DataTable pChiTiet)
        {
            // Always targets HD001, so tests call it only after LuuToa has saved that number.
            ad.UpdateToaThuoc("1", 0, "HD001", NGAY, NGAY, "xbb", "BN01", "BA01", "BHYT", "NV01", "K01", 0, "A00",
                "Tả", "", "", 3300, 0, 1, "", "MAY1", "WIN1", THANG, NAM, "", pChiTiet, KHO, "KHO", "TMN", NGAY.AddHours(9),
                2, 0, "", 3150, "CK", "", "", "", "", "");
        }

        private object TonKho(string pSoLo, string pCot)
        {
            // Lot numbers are unique in the seed, so each read hits one row, and numeric columns
            // come back as decimal, hence expectations such as 4m.
            return GiaTri("SELECT " + pCot + " FROM current.pstonkho WHERE solo = '" + pSoLo + "'");
        }

        private static string[] Cot(DataTable pDt, string pCot)
        {
            // Converts every value to a string in row order, so text and numbers compare alike and
            // DBNull becomes "".
            return pDt.Rows.Cast<DataRow>().Select(r => r[pCot].ToString()).ToArray();
        }
        #endregion

        [Fact]
        public void TraCuuBenhNhanVaKy()
        {
            // Two qtdieutri entries fall on NGAY, at 08:00 (A00) and 15:00 (A01), and one falls on
            // the next day. Asking at 20:00 on NGAY is expected to give A01, the later entry of
            // that day.
            ThucThi(@"INSERT INTO current.thangkt VALUES ('12', '2026', '2026-12-01', '2026-12-31');
                INSERT INTO current.qtdieutri VALUES ('BN01', 'BA01', 'NV01', '2026-12-14 08:00', 'A00', 'Tả', '', ''),
                    ('BN01', 'BA01', 'NV01', '2026-12-14 15:00', 'A01', 'Thương hàn', '', ''),
                    ('BN01', 'BA01', 'NV01', '2026-12-15 08:00', 'C00', 'U', '', '');");

            DataRow vDs = ad.getDSBenhNhan().Rows.Cast<DataRow>().Single();
            // The seed stores the sex as 1, and getDSBenhNhan is expected to show it as "Nam" and
            // join in the unit and hsba names.
            Assert.Equal("Nam", vDs["gioitinh"]);
            Assert.Equal("Khoa Nội", vDs["tendv"]);
            Assert.Equal("Nội khoa", vDs["tenhsba"]);

            Hashtable vBn = ad.getBenhNhan("BN01", "BA01", "KB01");
            Assert.Equal("Nguyễn Văn An", vBn["hoten"]);
            Assert.Equal("3 tháng ", vBn["tuoi"]);
            // A KB with no seeded rows gives an empty Hashtable, not null.
            Assert.Empty(ad.getBenhNhan("BN01", "BA01", "KB02"));

            Hashtable vDienBien = ad.getDienBien("BN01", "BA01", NGAY.AddHours(20));
            Assert.Equal("A01", vDienBien["maicd"]);
            Assert.Equal("Trần Thị Bình", vDienBien["tennv"]);

            Hashtable vKy = ad.getNgayBD_NgayKT(THANG, NAM);
            // thangkt stores the first and last day of the month, and the result is expected to
            // have 00:00:01 on the first day and 23:59:00 on the last.
            Assert.Equal(new DateTime(2026, 12, 1, 0, 0, 1), vKy["ngaybd"]);
            Assert.Equal(new DateTime(2026, 12, 31, 23, 59, 0), vKy["ngaykt"]);

            // A five-minute window allows for any clock difference between the database server and
            // the test host.
            Assert.InRange(Convert.ToDateTime(ad.getDateServer()), DateTime.Now.AddMinutes(-5), DateTime.Now.AddMinutes(5));
            Assert.Equal("Khoa Nội", ad.GetTen("SELECT tendv FROM current.dmdonvi WHERE madv = 'K01'"));
            // Of the two stores mapped to BHYT, KHO1 (flag 0) is the one expected back.
            Assert.Equal("KHO1", ad.getKhoCP("BHYT")["khocp"]);
        }

        [Fact]
        public void SoChungTu()
        {
            // getMaxHD reports the next number without using it up: it gives 1, after which MAY1's
            // capsoct stt is still 0. After GenerateSOHD has returned 1 and then 2, it gives 3.
            Assert.Equal(1, ad.getMaxHD(THANG, NAM, "XBB", "MAY1"));
            Assert.Equal(0m, GiaTri("SELECT stt FROM current.capsoct WHERE tenmay = 'MAY1'"));
            Assert.Equal(1m, ad.GenerateSOHD(THANG, NAM, "MAY1", "XBB"));
            Assert.Equal(2m, ad.GenerateSOHD(THANG, NAM, "MAY1", "XBB"));
            Assert.Equal(3, ad.getMaxHD(THANG, NAM, "XBB", "MAY1"));
            // Counters are kept per tenmay, so MAY2 starts at 1 even though MAY1 is at 2.
            Assert.Equal(1m, ad.GenerateSOHD(THANG, NAM, "MAY2", "XBB"));

            // checkSOHD turns true once HD001 is saved, even with an empty detail table.
            Assert.False(ad.checkSOHD("HD001"));
            LuuToa(ChiTietMoi());
            Assert.True(ad.checkSOHD("HD001"));
        }

        [Fact]
        public void LuuToaThuoc_VaTraCuuToa()
        {
            // Six units split into two lines: L1 gives all 4 of its units and L2 gives the other
            // 2.
            DataTable vChiTiet = KeThuoc(6);
            foreach (DataRow vDong in vChiTiet.Rows)
            {
                // sang and toi are set on both split lines before saving, and both saved lines are
                // expected to keep them.
                vDong["sang"] = 1;
                vDong["toi"] = 2;
            }
            LuuToa(vChiTiet);

            DataTable vDaLuu = ad.getChungTuDetail("HD001", "BN01", "BA01", 0, 0);
            Assert.Equal(new[] { "1", "1" }, Cot(vDaLuu, "sang"));
            Assert.Equal(new[] { "2", "2" }, Cot(vDaLuu, "toi"));
            // The expected 1 matches TH01's thuock in dmthuoc.
            Assert.Equal(new[] { "1", "1" }, Cot(vDaLuu, "thuock"));
            DataRow vToa = ad.getChungTu("BN01", "BA01", 0).Rows.Cast<DataRow>().Single();
            Assert.Equal("TM", vToa["thanhtoan"]);
            Assert.Equal("Trần Thị Bình", vToa["hotennv"]);
            Assert.Equal(new[] { "L1", "L2" }, Cot(ad.getThuoc("HD001"), "solo"));
            Assert.Equal(new[] { "4", "2" }, Cot(ad.getThuoc("HD001"), "soluong"));
            // Saving sets toangoaitru on the bnnoitru row, and LuuToaThuoc_LoiThiHoanLai expects
            // it to stay NULL when a save fails.
            Assert.Equal(1m, GiaTri("SELECT toangoaitru FROM current.bnnoitru WHERE mabn = 'BN01'"));

            // getChungTuInToa takes the day as a yyyyMMdd number, the form clsCommon.Ngay2Number8
            // produces. 20261214 is NGAY and finds the document, while the next day finds none.
            DataRow vInToa = ad.getChungTuInToa(20261214).Rows.Cast<DataRow>().Single();
            Assert.Equal("Nguyễn Văn An", vInToa["tenbn"]);
            Assert.Equal("Bảo hiểm y tế", vInToa["tendt"]);
            Assert.Empty(ad.getChungTuInToa(20261215).Rows);
        }

        [Fact]
        public void ChiTietToa_TenThuocTheoThamSo()
        {
            LuuToa(KeThuoc(2));
            // With no maubhyt.tenhh value, tenhh is the plain name. Value 2 gives tenhc, then
            // tenhh in parentheses and a trailing space, and value 3 gives tenhh followed by
            // hamluong.
            Assert.Equal("Paracetamol", ad.getChungTuDetail("HD001", "BN01", "BA01", 0, 0).Rows[0]["tenhh"]);
            DatThamSo("maubhyt.tenhh", "2");
            Assert.Equal("Acetaminophen (Paracetamol) ", ad.getChungTuDetail("HD001", "BN01", "BA01", 0, 0).Rows[0]["tenhh"]);
            DatThamSo("maubhyt.tenhh", "3");
            Assert.Equal("Paracetamol 500mg", ad.getChungTuDetail("HD001", "BN01", "BA01", 0, 0).Rows[0]["tenhh"]);
        }

        [Fact]
        public void SuaVaXoaToaThuoc()
        {
            LuuToa(KeThuoc(6));
            DataTable vThieu = ad.getChungTuDetail("HD001", "BN01", "BA01", 0, 0);
            // L9 is not a seeded lot, so the edit is expected to throw with a message naming TH01.
            // The call runs inside a HopThoai built with DialogResult.OK.
            vThieu.Rows[0]["solo"] = "L9";
            using (new HopThoai(System.Windows.Forms.DialogResult.OK))
                Assert.Equal("Khi điều chỉnh, mặt hàng : TH01 không đủ tồn kho !", Assert.Throws<Exception>(() => SuaToa(vThieu)).Message);
            // After the failed edit thanhtoan is still TM and no pshdxn line has xoa = 1, so none
            // of the edit was kept.
            Assert.Equal("TM", ad.getChungTu("BN01", "BA01", 0).Rows.Cast<DataRow>().Single()["thanhtoan"]);
            Assert.Equal(0L, GiaTri("SELECT count(*) FROM current.pshdxn WHERE xoa = 1"));

            DataTable vChiTiet = ad.getChungTuDetail("HD001", "BN01", "BA01", 0, 0);
            // trangthai 2 drops the L2 line, and L1 goes from 4 to 3. One line of 3 should remain,
            // and both old lines should be flagged xoa = 1.
            vChiTiet.Select("solo = 'L2'")[0]["trangthai"] = "2";
            vChiTiet.Select("solo = 'L1'")[0]["soluong"] = 3;
            SuaToa(vChiTiet);
            Assert.Equal("CK", ad.getChungTu("BN01", "BA01", 0).Rows.Cast<DataRow>().Single()["thanhtoan"]);
            Assert.Equal(new[] { "3" }, Cot(ad.getChungTuDetail("HD001", "BN01", "BA01", 0, 0), "soluong"));
            Assert.Equal(2L, GiaTri("SELECT count(*) FROM current.pshdxn WHERE xoa = 1"));

            // The delete uses the edited table. The expected tamxuat is 1 on L1, which equals 4 −
            // 3, and 2 on L2, which is unchanged.
            ad.DeleteToaThuoc("HD001", NGAY, NGAY, vChiTiet, 0, "BN01", "BA01", KHO, "KHO", THANG, NAM);
            Assert.Empty(ad.getChungTu("BN01", "BA01", 0).Rows);
            Assert.Equal(1m, TonKho("L1", "tamxuat"));
            Assert.Equal(2m, TonKho("L2", "tamxuat"));

            // tamxuat is set back to zero, so KeThuoc(4) can take all of L1's 4 units for HD002.
            ThucThi("UPDATE current.pstonkho SET tamxuat = 0");
            LuuToa(KeThuoc(4), "HD002");
            // CheckTruKho moves L1's 4 units into xuat and drops toncuoi from 4 to 0.
            // DeleteToaThuocDaIn reverses both and writes a chungtu row with xoa = 1 and userin
            // NV02.
            ad.CheckTruKho("NV01", "HD002", "BN01", "BA01", KHO, THANG, NAM, ad.getChungTuDetail("HD002", "BN01", "BA01", 0, 0));
            Assert.Equal(new object[] { 4m, 0m }, new[] { TonKho("L1", "xuat"), TonKho("L1", "toncuoi") });
            ad.DeleteToaThuocDaIn("HD002", NGAY, NGAY, null, 0, "BN01", "BA01", KHO, "KHO", THANG, NAM, "NV02");
            Assert.Equal(new object[] { 0m, 4m }, new[] { TonKho("L1", "xuat"), TonKho("L1", "toncuoi") });
            Assert.Equal("Xóa chứng từ đã in", GiaTri("SELECT ghichu FROM current.chungtu WHERE sohd = 'HD002' AND userin = 'NV02' AND xoa = 1"));
        }

        [Fact]
        public void ChiaSoLuongTheoLo_VaHoanTac()
        {
            DataTable vChiTiet = KeThuoc(6);
            Assert.Equal(new[] { "L1", "L2" }, Cot(vChiTiet, "solo"));
            // Each lot's tamxuat rises by exactly what its line took: 4 on L1 and 2 on L2.
            Assert.Equal(new[] { "4", "2" }, Cot(vChiTiet, "soluong"));
            Assert.Equal(new object[] { 4m, 2m }, new[] { TonKho("L1", "tamxuat"), TonKho("L2", "tamxuat") });
            // The thanhtien on the L2 line is 2 units × giaxuat 1200 = 2400.
            Assert.Equal(2400m, vChiTiet.Rows[1]["thanhtien"]);

            // The drug codes are passed as a parenthesised list literal, and each row gives
            // tamxuat beside toncuoi, here 2 and 10 for L2.
            DataRow vLo = ad.GetTableTonKho(KHO, "('TH01')", THANG, NAM).Rows.Cast<DataRow>().Single(r => r["solo"].Equals("L2"));
            Assert.Equal(new object[] { 2m, 10m }, new[] { vLo["tamxuat"], vLo["toncuoi"] });

            // With quantity −2 and L2's prices, handung and solo, L2's tamxuat goes from 2 to 0.
            ad.DeleteDetailsToathuoc("", NGAY, "HD001", "TH01", 1000m, 1200m, "01/2028", "", "L2", -2, null, KHO, THANG, NAM);
            Assert.Equal(0m, TonKho("L2", "tamxuat"));

            // Mode 0 with only the L1 line releases that line's 4 units, so L1's tamxuat goes from
            // 4 to 0.
            ad.CancelAddNew(0, "HD001", NGAY, new DataView(vChiTiet, "solo = 'L1'", "", DataViewRowState.CurrentRows).ToTable(), null, 0, "", KHO, THANG, NAM);
            Assert.Equal(0m, TonKho("L1", "tamxuat"));

            DataTable vCu = KeThuoc(1);
            DataTable vMoi = KeThuoc(5);
            // Before this call L1's tamxuat is 4: 1 from vCu plus 3 from vMoi, since only 3 units
            // were left. L2's is 2. The expected result of 2 and 0 equals taking off vMoi's 3 and
            // 2 and adding back vCu's 1.
            ad.CancelAddNew(1, "HD001", NGAY, vMoi, vCu, 0, "", KHO, THANG, NAM);
            Assert.Equal(new object[] { 2m, 0m }, new[] { TonKho("L1", "tamxuat"), TonKho("L2", "tamxuat") });
        }

        [Fact]
        public void ChiaSoLuong_LoKhongDuTon()
        {
            // Twenty units exceed the 14 in L1 and L2 together, so each lot gives everything it
            // has and the rest is not placed. With no stock left, a later KeThuoc(1) gives no
            // rows.
            DataTable vChiTiet = KeThuoc(20);
            Assert.Equal(new[] { "4", "10" }, Cot(vChiTiet, "soluong"));
            Assert.Equal(new object[] { 4m, 10m }, new[] { TonKho("L1", "tamxuat"), TonKho("L2", "tamxuat") });
            Assert.Empty(KeThuoc(1).Rows);
        }

        [Fact]
        public void ChiaSoLuong_SuaSoLuongThuocDaKe()
        {
            DataTable vChiTiet = KeThuoc(3);
            // The first argument true edits the 3-unit L1 line to 6. The old line is expected to
            // stay with trangthai 1, and two new lines of 4 and 2 are added. The old 3 units no
            // longer count in L1's tamxuat.
            ad.AddHangHoaSoNgayUong(true, "", NGAY, "HD001", "BA01", "TH01", 3, "TH01", 6, "Ngày 3 lần",
                null, vChiTiet, KHO, 1, THANG, NAM, "");
            vChiTiet.DefaultView.RowFilter = "";
            // Cot reads DataTable.Rows, which no view filter hides, so the replaced line is
            // checked as well.
            Assert.Equal(new[] { "1", "0", "0" }, Cot(vChiTiet, "trangthai"));
            Assert.Equal(new[] { "3", "4", "2" }, Cot(vChiTiet, "soluong"));
            Assert.Equal(new object[] { 4m, 2m }, new[] { TonKho("L1", "tamxuat"), TonKho("L2", "tamxuat") });
        }

        [Fact]
        public void ChiaSoLuong_TuTrucKhoaPhong()
        {
            // A non-empty last argument selects the lots held under that madv, here T1, instead of
            // the KHO1 store lots.
            Assert.Equal(new[] { "T1" }, Cot(ad.GetCacLoHangHoa(THANG, NAM, "TH01", KHO, "TT1"), "solo"));
            Assert.Equal(new[] { "L1", "L2" }, Cot(ad.GetCacLoHangHoa(THANG, NAM, "TH01", KHO, ""), "solo"));
            // The two units come from T1, the line's tutruc is TT1, and L1 is left untouched.
            DataTable vChiTiet = KeThuoc(2, "TT1");
            Assert.Equal(new[] { "TT1" }, Cot(vChiTiet, "tutruc"));
            Assert.Equal(new object[] { 2m, 0m }, new[] { TonKho("T1", "tamxuat"), TonKho("L1", "tamxuat") });
            // The expected values match toncuoi minus tamxuat: T1 gives 3 − 2 = 1, and the store
            // lots give 4 + 10 = 14, since nothing was drawn from them.
            Assert.Equal(1d, ad.GetHangHoaTonCuoi(THANG, NAM, "TH01", KHO, "TT1"));
            Assert.Equal(14d, ad.GetHangHoaTonCuoi(THANG, NAM, "TH01", KHO, ""));
        }

        [Fact]
        public void LuuToaThuoc_LoiThiHoanLai()
        {
            DataTable vChiTiet = KeThuoc(2);
            // The long mahh is expected to make PostgreSQL reject the save. After that, no chungtu
            // row exists and toangoaitru is still NULL, so the earlier writes of the same save did
            // not remain.
            vChiTiet.Rows[0]["mahh"] = "MA-THUOC-QUA-DAI-HON-20";
            Assert.Throws<Npgsql.PostgresException>(() => LuuToa(vChiTiet));
            Assert.Equal(0L, GiaTri("SELECT count(*) FROM current.chungtu"));
            Assert.Equal(DBNull.Value, GiaTri("SELECT toangoaitru FROM current.bnnoitru"));
        }

        [Fact]
        public void TrangThaiCapPhat()
        {
            LuuToa(KeThuoc(6));
            DataTable vThuoc = ad.getChungTuDetail("HD001", "BN01", "BA01", 0, 0);
            // A document that has just been saved does not count as printed yet.
            Assert.False(ad.CheckDaIn("BN01", "BA01", "HD001"));

            // CheckKhongLayThuoc is expected to set status 2 on the document and its pshdxn lines
            // and to release the 4 and 2 units from tamxuat. checkPhucHoiToa then sets status 0
            // and adds the 4 and 2 back.
            ad.CheckKhongLayThuoc("HD001", "BN01", "BA01", KHO, THANG, NAM, vThuoc);
            Assert.Equal(2, ad.checkDaIn("HD001", "BN01", "BA01"));
            Assert.Equal(2, ad.CheckKhongIn("HD001", NGAY, "BN01", "BA01", 0));
            Assert.Equal(new object[] { 0m, 0m }, new[] { TonKho("L1", "tamxuat"), TonKho("L2", "tamxuat") });
            Assert.Equal(2m, GiaTri("SELECT max(dain) FROM current.pshdxn"));

            ad.checkPhucHoiToa("HD001", "BN01", "BA01", KHO, THANG, NAM, vThuoc);
            Assert.Equal(0, ad.checkDaIn("HD001", "BN01", "BA01"));
            Assert.Equal(new object[] { 4m, 2m }, new[] { TonKho("L1", "tamxuat"), TonKho("L2", "tamxuat") });

            // CheckTruKho sets status 1 and moves the held units into xuat. L1 goes to toncuoi 4 −
            // 4 = 0, L2 goes to 10 − 2 = 8, and tamxuat returns to 0.
            ad.CheckTruKho("NV01", "HD001", "BN01", "BA01", KHO, THANG, NAM, vThuoc);
            Assert.True(ad.CheckDaIn("BN01", "BA01", "HD001"));
            Assert.Equal(1, ad.checkDaIn("HD001", "BN01", "BA01"));
            Assert.Equal(new object[] { 0m, 4m, 0m }, new[] { TonKho("L1", "tamxuat"), TonKho("L1", "xuat"), TonKho("L1", "toncuoi") });
            Assert.Equal(new object[] { 0m, 2m, 8m }, new[] { TonKho("L2", "tamxuat"), TonKho("L2", "xuat"), TonKho("L2", "toncuoi") });

            // A second CheckTruKho followed by CheckKhongLayThuoc is expected to change nothing:
            // L1's xuat stays 4 and dain stays 1.
            ad.CheckTruKho("NV01", "HD001", "BN01", "BA01", KHO, THANG, NAM, vThuoc);
            ad.CheckKhongLayThuoc("HD001", "BN01", "BA01", KHO, THANG, NAM, vThuoc);
            Assert.Equal(new object[] { 4m, 1m }, new[] { TonKho("L1", "xuat"), GiaTri("SELECT dain FROM current.chungtu") });

            // After setDangChinh with 1, both checkDangChinh and CheckStatus report 1. CheckDaThu
            // is true when its last argument is 0 and false when it is 1.
            ad.setDangChinh("HD001", "BN01", "BA01", 1);
            Assert.Equal(1, ad.checkDangChinh("HD001", "BN01", "BA01"));
            Assert.Equal(1, ad.CheckStatus("HD001", NGAY, "BN01", "BA01", 0));
            Assert.True(ad.CheckDaThu("HD001", NGAY, "BN01", "BA01", 0, 0));
            Assert.False(ad.CheckDaThu("HD001", NGAY, "BN01", "BA01", 0, 1));
        }

        [Fact]
        public void TraCuuTonKhoVaThuoc()
        {
            // psttthuoc links TH02 to TH01 at level 3, and that level's dmcapdo name appears in
            // the KiemTraTuongTacThuoc text.
            ThucThi(@"INSERT INTO current.dmcapdo VALUES ('3', 'Nặng');
                INSERT INTO current.psttthuoc VALUES ('TH02', 'TH01', '3');");
            Assert.Equal(new[] { "L1", "L2" }, Cot(ad.GetCacLoHangHoa(THANG, NAM, "TH01", KHO, ""), "solo"));
            // This overload finds a lot by giavat, giaxuat, handung and solo, and finds T1 when
            // the last argument is TT1. TH02 has no stock rows and gives 0.
            Assert.Equal(10d, ad.GetHangHoaTonCuoi(THANG, NAM, KHO, "TH01", 1000, 1200, "01/2028", "", "L2", ""));
            Assert.Equal(3d, ad.GetHangHoaTonCuoi(THANG, NAM, KHO, "TH01", 1000, 1100, "01/2027", "", "T1", "TT1"));
            Assert.Equal(0d, ad.GetHangHoaTonCuoi(THANG, NAM, "TH02", KHO, ""));

            Hashtable vThuoc = ad.GetHangHoa("TH01");
            Assert.Equal(new object[] { "Paracetamol", "Viên" }, new[] { vThuoc["tenhh"], vThuoc["dvt"] });
            Assert.Equal(1m, ad.GetHangHoaBHYT("TH01"));
            Assert.Null(ad.GetHangHoaBHYT("TH02"));
            // The second argument is expected to act as an extra SQL condition: TH01 has thuock 1,
            // so with " and thuock = 0" nothing matches and the result is null.
            Assert.Equal(1m, ad.GetThuocK("TH01", ""));
            Assert.Null(ad.GetThuocK("TH01", " and thuock = 0"));

            // A giaxuat of 1300 fails because L2's seeded price is 1200.
            Assert.True(ad.KiemTraLoTonKho(THANG, NAM, "TH01", 1000, 1200, "01/2028", "L2", "", KHO, ""));
            Assert.False(ad.KiemTraLoTonKho(THANG, NAM, "TH01", 1000, 1300, "01/2028", "L2", "", KHO, ""));
            Assert.True(ad.KiemTraLoTonKho(THANG, NAM, "TH01", 1000, 1100, "01/2027", "T1", "", "", "TT1"));
            // The results match a check against L1's 4 units: 2 passes, 5 fails, and the unknown
            // lot L9 fails.
            Assert.True(ad.Compare2Colums(2, KHO, "HD001", "TH01", 1000, 1100, "01/2027", "L1", "", THANG, NAM, ""));
            Assert.False(ad.Compare2Colums(5, KHO, "HD001", "TH01", 1000, 1100, "01/2027", "L1", "", THANG, NAM, ""));
            Assert.False(ad.Compare2Colums(2, KHO, "HD001", "TH01", 1000, 1100, "01/2027", "L9", "", THANG, NAM, ""));

            DataTable vChiTiet = ChiTietMoi();
            // An empty table gives "". Once a TH02 line is present, the text gives TH02's tenhh
            // and the level name, ending in a newline.
            Assert.Equal("", ad.KiemTraTuongTacThuoc(vChiTiet, "TH01"));
            DataRow vDong = vChiTiet.NewRow();
            vDong["mahh"] = "TH02";
            vChiTiet.Rows.Add(vDong);
            Assert.Equal("Ibuprofen Cấp độ: Nặng\n", ad.KiemTraTuongTacThuoc(vChiTiet, "TH01"));

            // vi-VN writes decimals with a comma, so 1200.5 checks that the price match does not
            // depend on the thread culture. The finally block restores the culture for later
            // tests.
            ThucThi("UPDATE current.pstonkho SET giaxuat = 1200.5 WHERE solo = 'L2'");
            System.Globalization.CultureInfo vVanHoa = System.Threading.Thread.CurrentThread.CurrentCulture;
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("vi-VN");
            try
            {
                Assert.Equal(10d, ad.GetHangHoaTonCuoi(THANG, NAM, KHO, "TH01", 1000, 1200.5, "01/2028", "", "L2", ""));
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = vVanHoa;
            }
        }

        [Fact]
        public void KhoaNgayLamViec()
        {
            // A day flagged true gives true. A day flagged false gives false, and so does a day
            // with no ngaylv row.
            ThucThi("INSERT INTO current.ngaylv VALUES ('12/2026', '2026-12-14', true), ('12/2026', '2026-12-15', false)");
            Assert.True(ad.checkKhoaNgay(20261214));
            Assert.False(ad.checkKhoaNgay(20261215));
            Assert.False(ad.checkKhoaNgay(20261216));
            Assert.True(ad.CheckKhoaNgay(20261214, THANG, NAM));
        }

        [Fact]
        public void HamDungChung()
        {
            // Both Instance properties are expected to return one shared object.
            Assert.Same(ad, Adapters.Instance);
            Assert.Equal("Khoa Nội", AdapterRaToa.Instance.GetOneValue("SELECT tendv FROM current.dmdonvi"));
            Assert.Same(AdapterRaToa.Instance, AdapterRaToa.Instance);

            Assert.Equal(3, ad.getTable("SELECT * FROM current.pstonkho").Rows.Count);
            Assert.Equal("Khoa Nội", ad.GetOneRow("SELECT tendv FROM current.dmdonvi")["tendv"]);
            // When the query returns no rows, GetOneRow gives an empty result, not null.
            Assert.Empty(ad.GetOneRow("SELECT tendv FROM current.dmdonvi WHERE false"));
            // With a column name, GetOneValue reads that column from the first row. With no rows
            // it returns null.
            Assert.Equal("K01", ad.GetOneValue("SELECT madv, tendv FROM current.dmdonvi", "madv"));
            Assert.Null(ad.GetOneValue("SELECT madv FROM current.dmdonvi WHERE false"));
            Assert.Equal(1m, ad.GetOneValueStore("current.generatesohd", THANG, NAM, "MAY1", "XBB", "8"));

            using (NpgsqlTransaction vTrans = LibraryApp.ClsConnection.conn.BeginTransaction())
            {
                // All writes share vTrans, and the count query passes vTrans too, so it sees the
                // uncommitted ' .' suffix on K02.
                ad.ExecuteNonQuery(vTrans, CommandType.Text, "INSERT INTO current.dmdonvi VALUES (:madv, :tendv)",
                    Treat.MR.PgFunctions.CreateParameters.ParamArray(new object[,] { { "madv", "K02" }, { "tendv", "Khoa Ngoại" } }));
                // funInsert pairs names, types and values by position. funUpdate takes the key
                // columns first, then the columns and values to write, so K03's tendv is replaced.
                ad.funInsert(new[] { "madv", "tendv" }, new[] { NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar },
                    "current.dmdonvi", new object[] { "K03", "Khoa Nhi" }, vTrans);
                ad.funUpdate("current.dmdonvi", new[] { "madv" }, new[] { "madv", "tendv" },
                    new[] { NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar }, new object[] { "K03", "Khoa Nhi đồng" }, vTrans);
                ad.funUpdate("UPDATE current.dmdonvi SET tendv = tendv || '.' WHERE madv = 'K02'", vTrans);
                Assert.Equal(1L, ad.GetOneRow("SELECT count(*) AS n FROM current.dmdonvi WHERE tendv = 'Khoa Ngoại.'", vTrans)["n"]);
                vTrans.Commit();
            }
            // With no transaction argument, this update runs on its own after the commit.
            ad.funUpdate("UPDATE current.dmdonvi SET tendv = upper(tendv) WHERE madv = 'K01'");
            Assert.Equal(new[] { "KHOA NỘI", "Khoa Ngoại.", "Khoa Nhi đồng" },
                Cot(ad.getTable("SELECT tendv FROM current.dmdonvi ORDER BY madv"), "tendv"));

            // A null transaction is expected to raise ArgumentNullException, and the unchanged
            // count shows the DELETE did not run.
            Assert.Throws<ArgumentNullException>(() => ad.ExecuteNonQuery(null, CommandType.Text, "DELETE FROM current.dmdonvi"));
            Assert.Equal(3L, GiaTri("SELECT count(*) FROM current.dmdonvi"));
        }
    }
}
