-- Lược đồ tối giản của Treat.MR: các bảng, cột mà màn hình XfrmDMCLS và lớp dữ liệu
-- (Adapters, PgFunctions, AdapterRaToa) đọc, ghi, và hàm current.generatesohd.
CREATE SCHEMA IF NOT EXISTS current;

-- Danh mục cận lâm sàng, ICD-10 và cấu hình ICD theo CLS
CREATE TABLE current.dmkhocls (kho varchar(20), diengiai varchar(255));
CREATE TABLE current.dmcls (macls varchar(20), tencls varchar(255), dvt varchar(50), kho varchar(20),
    macha varchar(20), sudung numeric, tt37 numeric);
CREATE TABLE current.dmphanicd (maphan varchar(10), tenphan varchar(255));
CREATE TABLE current.dmnhomicd (manhom varchar(10), tennhom varchar(255), maphan varchar(10));
CREATE TABLE current.dmicd (maicd varchar(20), tenviet varchar(255), manhom varchar(10));
CREATE TABLE current.cauhinh_cls_icd (macls varchar(20) NOT NULL, maicd varchar(20) NOT NULL);

-- Bệnh nhân, đợt điều trị, kỳ kết toán
CREATE TABLE current.dmbenhnhan (mabn varchar(20), holot varchar(100), ten varchar(50), ngaysinh date,
    gioitinh numeric, diachi varchar(255));
CREATE TABLE current.dmdonvi (madv varchar(20), tendv varchar(255));
CREATE TABLE current.dmhsba (mahsba varchar(20), tenhsba varchar(255));
CREATE TABLE current.bnnoitru (mabn varchar(20), maba varchar(20), makb varchar(20), ngayvv timestamp,
    ngayrv timestamp, thangkt varchar(2), namkt varchar(4), thangrv varchar(2), namrv varchar(4),
    namsinh varchar(4), madv varchar(20), mahsba varchar(20), ravien numeric,
    ngaytoangoaitru timestamp, toangoaitru numeric);
CREATE TABLE current.psdangky (mabn varchar(20), maba varchar(20), makb varchar(20), tuoi numeric,
    dvttuoi numeric);
CREATE TABLE current.dmnhanvien (manv varchar(20), holot varchar(100), ten varchar(50));
CREATE TABLE current.qtdieutri (mabn varchar(20), maba varchar(20), manv varchar(20), ngaygio timestamp,
    maicd varchar(20), kqcdoan varchar(255), maicdp varchar(100), kqcdoanp varchar(255));
CREATE TABLE current.thangkt (thangkt varchar(2), namkt varchar(4), ngaybd date, ngaykt date);
CREATE TABLE current.ngaylv (thang varchar(7), ngay date, dakhoa boolean);

-- Kho, đối tượng, thuốc
CREATE TABLE current.dmkhocp (khocp varchar(20), khocpc varchar(20), diengiai varchar(255),
    khoaduoc numeric, dongy numeric);
CREATE TABLE current.dmdoituong (madt varchar(20), tendt varchar(255));
CREATE TABLE current.dmdoituongkhocp (madt varchar(20), khocp varchar(20), noitru numeric);
CREATE TABLE current.dmthuoc (mahh varchar(20), tenhh varchar(255), tenhc varchar(255),
    hamluong varchar(100), dvt varchar(50), maloai varchar(20), theodon varchar(1), ghichu varchar(255),
    tienich numeric, thuock numeric);
CREATE TABLE current.dmkho (makho varchar(20), mahh varchar(20), bhyt numeric);
CREATE TABLE current.dmcapdo (capdo varchar(10), diengiai varchar(255));
CREATE TABLE current.psttthuoc (mahh varchar(20), mahhtt varchar(20), capdo varchar(10));
CREATE TABLE current.pstonkho (oid bigserial, khocp varchar(20), madv varchar(20), mahh varchar(20),
    thangkt varchar(2), namkt varchar(4), handung varchar(10), solo varchar(50), giavat numeric,
    giaxuat numeric, giabhyt numeric, giakc numeric, tondau numeric DEFAULT 0, nhap numeric DEFAULT 0,
    xuat numeric DEFAULT 0, toncuoi numeric DEFAULT 0, tamxuat numeric DEFAULT 0,
    uutien varchar(1) DEFAULT '0', xoa numeric DEFAULT 0);

-- Chứng từ (toa thuốc), chi tiết, cấp số
CREATE TABLE current.chungtu (kyhieu varchar(10), sohd varchar(20), ngayhd date, ngaylap date,
    giolap timestamp, loaixn varchar(10), mabn varchar(20), makh varchar(20), madt varchar(20),
    manv varchar(20), madv varchar(20), noitru numeric, khochan varchar(20), khole varchar(20),
    thanhtien numeric, tienvat numeric, thanhtienbhyt numeric, ngayuong numeric, taikham varchar(50),
    maicd varchar(20), kqcdoan varchar(255), maicdp varchar(100), kqcdoanp varchar(255),
    chedoan varchar(255), sinhhoat varchar(255), loaitoa numeric, taikhoan varchar(20),
    tenmay varchar(50), thangkt varchar(2), namkt varchar(4), ghichu varchar(255), toaxv numeric,
    toacon numeric, macon varchar(20), thanhtoan varchar(50), macls varchar(20), idchidinh varchar(50),
    iddienbien varchar(50), tutruc varchar(20), toatutruc varchar(20), soctnb varchar(20),
    ngayth timestamp, solanin numeric, dain numeric, tamin numeric, boan numeric, benhnang numeric,
    tresot numeric, thobt numeric, phancm numeric, trekhat numeric, ttchinhtoa numeric,
    dathu numeric, userin varchar(50), ngayin timestamp, xoa numeric DEFAULT 0, ngayxoa timestamp);
CREATE TABLE current.pshdxn (stt numeric, kyhieu varchar(10), sohd varchar(20), ngayhd date,
    ngaylap date, giolap timestamp, loaixn varchar(10), loaitoa numeric, madt varchar(20),
    mabn varchar(20), makh varchar(20), khochan varchar(20), khole varchar(20), noitru numeric,
    madv varchar(20), mahh varchar(20), giavat numeric, giaban numeric, giabhyt numeric, giakc numeric,
    solo varchar(50), handung varchar(10), visa varchar(50), soluong numeric, sang numeric,
    trua numeric, chieu numeric, toi numeric, cachuong varchar(255), lieu_dung varchar(255),
    thanhtien numeric, tienvat numeric, thanhtienbhyt numeric, taikhoan varchar(20),
    tenmay varchar(50), thangkt varchar(2), namkt varchar(4), toaxv numeric, toacon numeric,
    macon varchar(20), bhyt numeric, thuock numeric, iddienbien varchar(50), tutruc varchar(20),
    dain numeric, xoa numeric DEFAULT 0, ngayxoa timestamp);
CREATE TABLE current.capsoct (thangkt varchar(2), namkt varchar(4), loaixn varchar(10),
    tenmay varchar(50), stt numeric, maloai varchar(10));
CREATE TABLE current.bangtemp (sohd varchar(20), loaixn varchar(10), tenmay varchar(50),
    tenmaywin varchar(50), madv varchar(20), khocp varchar(20));

-- Cấp số chứng từ: tăng dòng đếm trong capsoct (tạo khi chưa có) và trả về số mới.
CREATE FUNCTION current.generatesohd(pthangkt text, pnamkt text, ptenmay text, ploaixn text, pmaloai text)
RETURNS numeric AS $$
DECLARE
    vstt numeric;
BEGIN
    UPDATE current.capsoct SET stt = COALESCE(stt, 0) + 1
     WHERE COALESCE(loaixn, '') = ploaixn AND COALESCE(tenmay, '') = ptenmay
       AND COALESCE(thangkt, '') = pthangkt AND COALESCE(namkt, '') = pnamkt;
    IF NOT FOUND THEN
        INSERT INTO current.capsoct (thangkt, namkt, loaixn, tenmay, stt, maloai)
        VALUES (pthangkt, pnamkt, ploaixn, ptenmay, 1, pmaloai);
    END IF;
    SELECT max(stt) INTO vstt FROM current.capsoct
     WHERE COALESCE(loaixn, '') = ploaixn AND COALESCE(tenmay, '') = ptenmay
       AND COALESCE(thangkt, '') = pthangkt AND COALESCE(namkt, '') = pnamkt;
    RETURN vstt;
END;
$$ LANGUAGE plpgsql;
