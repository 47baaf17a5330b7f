/*
 * Wraps one Npgsql connection with helpers that run PostgreSQL queries and commands, plus lookups
 * of stock, lots and item pairs in the current schema. The generic helpers turn a SELECT into a
 * DataTable, a Hashtable of the first row, or a single value. They also run inserts and updates
 * built from arrays of column names. Most business queries go through the private FillTable,
 * FirstRow and FirstValue, with named text or numeric parameters built by TextParam and
 * NumberParam. Helpers that take a transaction enlist their command in it, and the rest run on
 * bsConn; ExecuteNonQuery instead runs on the transaction's own connection via PrepareCommand and
 * AttachParameters.
 */
namespace Treat.MR
{
    public abstract class PgFunctions
    {
        /// <summary>
        /// Every query and command built here runs on this connection, except ExecuteNonQuery.
        /// Nothing in this class assigns it, so it has to be set before any other member is used.
        /// </summary>
        protected Npgsql.NpgsqlConnection bsConn;
		/// <summary>
		/// Runs pSQL as-is and returns all rows. The data adapter's Fill opens bsConn if it is
		/// closed and closes it again afterwards, so this works on a closed connection, unlike the
		/// reader-based GetOneValue.
		/// </summary>
		public virtual System.Data.DataTable getTable(string pSQL)
		{
            Npgsql.NpgsqlCommand vCmd = new Npgsql.NpgsqlCommand (pSQL, bsConn);
            Npgsql.NpgsqlDataAdapter vDa = new Npgsql.NpgsqlDataAdapter();
			vDa.SelectCommand = vCmd;
			System.Data.DataTable vDt = new System.Data.DataTable();
			vDa.Fill(vDt);
			return vDt;
		}
		#region GetOneRow
		/// <summary>
		/// Returns the first row as a Hashtable keyed by column name, with SQL NULLs kept as
		/// DBNull. When the query yields no rows, the loop condition stops at once and the table
		/// comes back empty rather than filled with blank strings.
		/// </summary>
		public System.Collections.Hashtable GetOneRow(string selectStatement)
		{
			System.Collections.Hashtable result = new System.Collections.Hashtable();
            Npgsql.NpgsqlCommand vCmd = new Npgsql.NpgsqlCommand (selectStatement, bsConn);
            Npgsql.NpgsqlDataAdapter vDa = new Npgsql.NpgsqlDataAdapter();
			vDa.SelectCommand = vCmd;
			System.Data.DataTable vDt = new System.Data.DataTable();
			vDa.Fill(vDt);
			for(int i = 0; i < vDt.Columns.Count && vDt.Rows.Count > 0; i++)
			{
				if(vDt.Rows.Count > 0)
					result.Add(vDt.Columns[i].ColumnName,vDt.Rows[0][i]);
				else 
					result.Add(vDt.Columns[i].ColumnName,"");
			}
			return result;
		}
		#endregion
		
		#region GetOneValue
		/// <summary>
		/// Returns column 0 of the first row, or null when there are no rows; a SQL NULL comes back
		/// as DBNull, not null. ExecuteReader needs bsConn already open, and the using block
		/// disposes the reader so the connection is free for the next command.
		/// </summary>
		public object GetOneValue(string selectStatement)
		{
			object vResult ;
			try
			{
                Npgsql.NpgsqlCommand vCmd  = new Npgsql.NpgsqlCommand(selectStatement,bsConn);
                using (Npgsql.NpgsqlDataReader vDr = vCmd.ExecuteReader())
				{
					if (vDr.Read()) 
					{
						vResult = vDr[0];
					}
					else
						vResult = null;
				}
			}
			catch(System.Exception er)
			{
				throw er;
			}
			return vResult;
		}
		/// <summary>
		/// Same as GetOneValue but reads the named column of the first row. A name missing from the
		/// result makes the reader indexer throw, and that exception reaches the caller.
		/// </summary>
		public object GetOneValue(string SQL, string field)
		{
			object vResult ;
			try
			{
                Npgsql.NpgsqlCommand vCmd  = new Npgsql.NpgsqlCommand(SQL,bsConn);
                using (Npgsql.NpgsqlDataReader vDr = vCmd.ExecuteReader())
				{
					if (vDr.Read()) 
					{
						vResult = vDr[field];
					}
					else
						vResult = null;
				}
			}
			catch(System.Exception er)
			{
				throw er;
			}
			return vResult;
		}
		#endregion

		#region GetOneRow
		/// <summary>
		/// Transactional twin of GetOneRow: the command is enlisted in pTrans, so the read sees
		/// changes made earlier in that same transaction. The result shape and the empty-result
		/// behaviour are the same.
		/// </summary>
		public System.Collections.Hashtable GetOneRow(string SQL, Npgsql.NpgsqlTransaction pTrans )
		{
			System.Collections.Hashtable result = new System.Collections.Hashtable();
			Npgsql.NpgsqlCommand vCmd = new Npgsql.NpgsqlCommand (SQL, bsConn);
            Npgsql.NpgsqlDataAdapter vDa = new Npgsql.NpgsqlDataAdapter();
			vDa.SelectCommand = vCmd;
            vCmd.Transaction = pTrans;
			System.Data.DataTable vDt = new System.Data.DataTable();
			vDa.Fill(vDt);
			for(int i = 0; i < vDt.Columns.Count && vDt.Rows.Count > 0; i++)
			{
				if(vDt.Rows.Count > 0)
					result.Add(vDt.Columns[i].ColumnName,vDt.Rows[0][i]);
				else 
					result.Add(vDt.Columns[i].ColumnName,"");
			}
			return result;
		}
		#endregion

        /// <summary>
        /// Calls pStoreName as a stored function with pTS bound in order as unnamed parameters, and
        /// returns the first column of the first row from ExecuteScalar. Because no names are
        /// given, the order of pTS must match the function's signature. bsConn must already be
        /// open.
        /// </summary>
        public virtual object GetOneValueStore(string pStoreName, params object[] pTS)
		{
            Npgsql.NpgsqlCommand vCmd = new Npgsql.NpgsqlCommand(pStoreName, bsConn);
			vCmd.CommandType = System.Data.CommandType.StoredProcedure;
			for(int i=0;i<pTS.Length;i++)
			{
				vCmd.Parameters.AddWithValue("",pTS[i]);
			}
			return vCmd.ExecuteScalar();
		}
		/// <summary>
		/// Runs commandText inside transaction on the transaction's own connection rather than
		/// bsConn, and returns the affected-row count from ExecuteNonQuery. A null transaction is
		/// rejected before any command is built, and so is one whose Connection is null because it
		/// was already committed or rolled back.
		/// </summary>
		public int ExecuteNonQuery(Npgsql.NpgsqlTransaction transaction, System.Data.CommandType commandType, string commandText, params Npgsql.NpgsqlParameter[] commandParameters)
		{
			
			if(transaction == null) throw new System.ArgumentNullException("transaction");
			if(transaction != null && transaction.Connection == null) throw new System.ArgumentException("The transaction was rollbacked or commited, please provide an open transaction.", "transaction");

			// Create a command and prepare it for execution
            Npgsql.NpgsqlCommand cmd = new Npgsql.NpgsqlCommand();
			bool mustCloseConnection = false;
			// PrepareCommand fills in the connection, text, type, transaction and parameters,
			// opening the connection when it is not already open.
			PrepareCommand(cmd, transaction.Connection, transaction, commandType, commandText, commandParameters, out mustCloseConnection);

			// Finally, execute the command
			int retval = cmd.ExecuteNonQuery();

			// Detach the SqlParameters from the command object, so they can be used again
			cmd.Parameters.Clear();
			return retval;
		}
        /// <summary>
        /// Fills an empty command in a fixed order: it validates the command and text, opens the
        /// connection if its state is anything but Open, then sets connection, text, transaction,
        /// type and parameters. mustCloseConnection comes back true only when this call did the
        /// opening.
        /// </summary>
        private static void PrepareCommand(Npgsql.NpgsqlCommand command, Npgsql.NpgsqlConnection connection, Npgsql.NpgsqlTransaction transaction, System.Data.CommandType commandType, string commandText, Npgsql.NpgsqlParameter[] commandParameters, out bool mustCloseConnection)
		{
			if (command == null) throw new System.ArgumentNullException("command");
			// An empty string is rejected the same way as null, both with ArgumentNullException.
			if (commandText == null || commandText.Length == 0) throw new System.ArgumentNullException("commandText");
			// If the provided connection is not open, we will open it
			if (connection.State != System.Data.ConnectionState.Open)
			{
				mustCloseConnection = true;
				connection.Open();
			}
			else
			{
				mustCloseConnection = false;
			}
            
			// Associate the connection with the command
			command.Connection = connection;

			// Set the command text (stored procedure name or SQL statement)
			command.CommandText = commandText;
            
			// If we were provided a transaction, assign it
			if (transaction != null)
			{
				// A finished transaction has a null Connection, so it is refused here even when
				// PrepareCommand is reached without the caller's own check.
				if (transaction.Connection == null) throw new System.ArgumentException("The transaction was rollbacked or commited, please provide an open transaction.", "transaction");
				command.Transaction = transaction;
			}
            
			// Set the command type
			command.CommandType = commandType;
            
			// Attach the command parameters if they are provided
			if (commandParameters != null)
			{
				AttachParameters(command, commandParameters);
			}
			return;
		}
		/// <summary>
		/// Copies each non-null parameter into the command and skips null entries. An Input or
		/// InputOutput parameter whose Value is null is given DBNull.Value first, so it is sent as
		/// SQL NULL. Output and ReturnValue parameters are added untouched.
		/// </summary>
		private static void AttachParameters(Npgsql.NpgsqlCommand command, Npgsql.NpgsqlParameter[] commandParameters)
		{
			if (command == null) throw new System.ArgumentNullException("command");
			if (commandParameters != null)
			{
				foreach (Npgsql.NpgsqlParameter p in commandParameters)
				{
					if (p != null)
					{
						// Check for derived output value with no value assigned

						if ((p.Direction == System.Data.ParameterDirection.InputOutput || p.Direction == System.Data.ParameterDirection.Input) && (p.Value == null))
						{
							p.Value = System.DBNull.Value;
						}
						command.Parameters.Add(p);
					}
				}
			}
		}
        /// <summary>
        /// Runs pSQL with the given named parameters on bsConn and returns every row. It is the
        /// single query path behind FirstRow, FirstValue, GetCacLoHangHoa and KiemTraTuongTacThuoc.
        /// </summary>
        private System.Data.DataTable FillTable(string pSQL, params Npgsql.NpgsqlParameter[] pParams)
        {
            Npgsql.NpgsqlCommand vCmd = new Npgsql.NpgsqlCommand(pSQL, bsConn);
            foreach (Npgsql.NpgsqlParameter vParam in pParams)
                vCmd.Parameters.Add(vParam);
            Npgsql.NpgsqlDataAdapter vDa = new Npgsql.NpgsqlDataAdapter();
            vDa.SelectCommand = vCmd;
            System.Data.DataTable vDt = new System.Data.DataTable();
            vDa.Fill(vDt);
            return vDt;
        }
        /// <summary>
        /// Returns the first row as column-name to value pairs, or an empty Hashtable when nothing
        /// matched. KiemTraLoTonKho and Compare2Colums use Count &gt; 0 as their existence test.
        /// </summary>
        private System.Collections.Hashtable FirstRow(string pSQL, params Npgsql.NpgsqlParameter[] pParams)
        {
            System.Collections.Hashtable result = new System.Collections.Hashtable();
            System.Data.DataTable vDt = FillTable(pSQL, pParams);
            if (vDt.Rows.Count > 0)
                foreach (System.Data.DataColumn vCol in vDt.Columns)
                    result.Add(vCol.ColumnName, vDt.Rows[0][vCol]);
            return result;
        }
        /// <summary>
        /// Returns column 0 of the first row, DBNull for a SQL NULL, or null when there are no
        /// rows.
        /// </summary>
        private object FirstValue(string pSQL, params Npgsql.NpgsqlParameter[] pParams)
        {
            System.Data.DataTable vDt = FillTable(pSQL, pParams);
            return vDt.Rows.Count > 0 ? vDt.Rows[0][0] : null;
        }
        /// <summary>
        /// Builds a named Text parameter. Null becomes the empty string, so it compares equal to
        /// columns wrapped in coalesce(x,'') in the queries below.
        /// </summary>
        private static Npgsql.NpgsqlParameter TextParam(string pName, string pValue)
        {
            Npgsql.NpgsqlParameter vParam = new Npgsql.NpgsqlParameter(pName, NpgsqlTypes.NpgsqlDbType.Text);
            vParam.Value = pValue ?? "";
            return vParam;
        }
        /// <summary>
        /// Builds a named Numeric parameter. Null becomes DBNull; anything else goes through
        /// Convert.ToDecimal with the invariant culture, so the string "12.5" becomes 12.5 whatever
        /// the thread culture. A value that cannot convert throws here, before the query runs.
        /// </summary>
        private static Npgsql.NpgsqlParameter NumberParam(string pName, object pValue)
        {
            Npgsql.NpgsqlParameter vParam = new Npgsql.NpgsqlParameter(pName, NpgsqlTypes.NpgsqlDbType.Numeric);
            vParam.Value = pValue == null ? (object)System.DBNull.Value
                : System.Convert.ToDecimal(pValue, System.Globalization.CultureInfo.InvariantCulture);
            return vParam;
        }
		#region Kiem tra khoa ngay lam viec
		/// <summary>
		/// Tells whether the day pNgay is locked for the month. pNgay must be the day as a yyyyMMdd
		/// integer, because it is compared with ngay formatted that way and cast to numeric. The
		/// month key is month and year joined by a slash: "m" and "y" give "m/y".
		/// </summary>
		public virtual bool CheckKhoaNgay(int pNgay, string pThangkt, string pNamkt)
		{
			string vThang = pThangkt + "/" + pNamkt;
			string vSqlCheckKhoa = " select COALESCE(dakhoa,false) as dakhoa " +
									" from current.ngaylv " +
									" where thang = :thang " +
									"      and cast(to_char(ngay, 'yyyyMMdd') as numeric) = " + pNgay.ToString();
			// When no ngaylv row matches, FirstValue returns null and Convert.ToBoolean(null)
			// yields false, so a missing day counts as unlocked. COALESCE does the same for a
			// stored NULL.
			object vKhoa = FirstValue(vSqlCheckKhoa, TextParam("thang", vThang));
			return System.Convert.ToBoolean(vKhoa);
		}
		#endregion
        /// <summary>
        /// Builds a single-row INSERT from parallel arrays and runs it in pTrans. For example,
        /// fieldNames {"a","b"} on table t give "insert into t(a,b) values (:a,:b)", with :a and :b
        /// typed by fieldTypes and valued by values at the same index. fieldTypes and values must
        /// be at least as long as fieldNames; the method returns true or throws.
        /// </summary>
        public bool funInsert(string[] fieldNames, NpgsqlTypes.NpgsqlDbType[] fieldTypes
            , string table
            , object[] values, Npgsql.NpgsqlTransaction pTrans)
        {
            try
            {
                string vFieldName = "";
                string vValue = "";
                for (int i = 0; i < fieldNames.Length; i++)
                {
                    if (i == 0)
                    {
                        vFieldName = fieldNames[i];
                        vValue = ":" + fieldNames[i];
                    }
                    else
                    {
                        vFieldName = vFieldName + "," + fieldNames[i];
                        vValue = vValue + ",:" + fieldNames[i];
                    }
                }
                string vSqlInsert = "insert into " + table + "(" + vFieldName + ") values (" + vValue + ")";
                Npgsql.NpgsqlCommand vCommandInsert = new Npgsql.NpgsqlCommand(vSqlInsert, bsConn);
                // Each parameter is added under the same name as its placeholder, so the Add order
                // does not have to match the column order.
                for (int i = 0; i < fieldNames.Length; i++)
                {
                    vCommandInsert.Parameters.Add(":" + fieldNames[i], fieldTypes[i]).Value = values[i];
                }
                vCommandInsert.Transaction = pTrans;
                vCommandInsert.ExecuteNonQuery();
                return true;
            }
            catch (System.Exception er)
            {
                throw er;
            }
        }
        /// <summary>
        /// Runs SQL as-is with no parameters and no transaction. It returns true on success;
        /// otherwise the exception reaches the caller.
        /// </summary>
        public bool funUpdate(string SQL)
		{
			try
			{
                Npgsql.NpgsqlCommand vCommand = new Npgsql.NpgsqlCommand(SQL, bsConn);
				vCommand.ExecuteNonQuery();
				return true;
			}
			catch(System.Exception er)
			{
				throw er;
			}	
		}
        /// <summary>
        /// Same as the single-argument funUpdate but enlists the command in pTrans, so the change
        /// commits or rolls back with that transaction.
        /// </summary>
        public bool funUpdate(string SQL, Npgsql.NpgsqlTransaction pTrans)
		{
			try
			{
                Npgsql.NpgsqlCommand vCommand = new Npgsql.NpgsqlCommand(SQL, bsConn);
				vCommand.Transaction = pTrans;
				vCommand.ExecuteNonQuery();
				return true;
			}
			catch(System.Exception er)
			{
				throw er;
			}	
		}
        #region funUpdate
        /// <summary>
        /// Builds an UPDATE from column-name arrays, with conditions joined by AND. For example,
        /// pUpdate {"x","y"} and pCondition {"k"} on table tbl give " UPDATE tbl SET x = :x,y =:y
        /// WHERE k = :k". It runs in pTrans and returns true or throws.
        /// </summary>
        public bool funUpdate(string pTableName, string[] pCondition, string[] pUpdate, NpgsqlTypes.NpgsqlDbType[] fieldTypes
            , object[] pValues, Npgsql.NpgsqlTransaction pTrans)
        {
            try
            {
                string vConditionString = "";
                for (int i = 0; i < pCondition.Length; i++)
                {
                    if (vConditionString == "")
                    {
                        vConditionString = pCondition[i] + " = :" + pCondition[i];
                    }
                    else
                    {
                        vConditionString = vConditionString + " AND " + pCondition[i] + " = :" + pCondition[i];
                    }
                }
                string vAssignString = "";
                for (int i = 0; i < pUpdate.Length; i++)
                {
                    if (vAssignString == "")
                    {
                        vAssignString = pUpdate[i] + " = :" + pUpdate[i];
                    }
                    else
                    {
                        vAssignString = vAssignString + "," + pUpdate[i] + " =:" + pUpdate[i];
                    }
                }
                string vUpdateString = " UPDATE " + pTableName 
                    + " SET "   + vAssignString
                    + " WHERE " + vConditionString;
                Npgsql.NpgsqlCommand vCommandUpdate = new Npgsql.NpgsqlCommand(vUpdateString, bsConn);
                // fieldTypes and pValues are read at the same index as pUpdate, so they must line
                // up with the SET columns in that order.
                for (int i = 0; i < pUpdate.Length; i++)
                {
                    vCommandUpdate.Parameters.Add(":" + pUpdate[i], fieldTypes[i]).Value = pValues[i];
                }
                vCommandUpdate.Transaction = pTrans;
                vCommandUpdate.ExecuteNonQuery();
                return true;
            }
            catch (System.Exception er)
            {
                throw er;
            }
        }
        #endregion

        #region Get Ham
        /// <summary>
        /// Returns the bhyt value of item pHangHoa from the first row among stores whose linked
        /// dmkhocp row has khoaduoc = 1, or null when none matches.
        /// </summary>
        public object GetHangHoaBHYT(string pHangHoa)
        {
            string vSql = " select bhyt" +
                            " from current.dmkho kh" +
                            " left outer join current.dmkhocp kcp on kh.makho = kcp.khocp" +
                            " where coalesce(kcp.khoaduoc, 0) = 1" +
                            "       and mahh = :mahh";
            return FirstValue(vSql, TextParam("mahh", pHangHoa));
        }

        /// <summary>
        /// Returns thuock for item pHangHoa. pDieuKien is appended verbatim after the mahh filter,
        /// so it has to be empty or SQL that starts with its own connector such as AND.
        /// </summary>
        public object GetThuocK(string pHangHoa, string pDieuKien)
        {
            string vSql = "select thuock from current.dmthuoc " +
                              " where mahh = :mahh " +
                                pDieuKien;
            return FirstValue(vSql, TextParam("mahh", pHangHoa));
        }

        /// <summary>
        /// Lists the rows of item pMaHH for month pThang of year pNam that still have stock, one
        /// row per pstonkho row because oid is in the GROUP BY; toncuoi is the sum of toncuoi minus
        /// tamxuat. A blank pMaTT selects rows of store pKhoCP with no madv; any other pMaTT
        /// ignores pKhoCP and selects rows whose madv equals it. pMaTT must not be null, because
        /// Trim is called on it.
        /// </summary>
        public System.Data.DataTable GetCacLoHangHoa(string pThang, string pNam, string pMaHH
            , string pKhoCP, string pMaTT)
        {
            string vSql = "";
            System.Collections.Generic.List<Npgsql.NpgsqlParameter> vParams = new System.Collections.Generic.List<Npgsql.NpgsqlParameter>();
            try
            {
                if (pMaTT.Trim().Equals(""))
                {
                    vSql += " SELECT a.mahh,b.tenhh,b.dvt, " +
                                "  a.handung , a.solo,'' as visa, a.giavat,a.giaxuat, ";
                    vSql += "         coalesce(a.giabhyt,0) AS giabhyt, coalesce(a.giakc,0) AS giakc, ";
                    vSql += "         sum(coalesce(a.toncuoi, 0) - coalesce(a.tamxuat,0)) AS toncuoi ";
                    vSql += " FROM current.pstonkho a ";
                    vSql += " LEFT JOIN current.dmthuoc b ON a.mahh = b.mahh ";
                    vSql += " WHERE a.mahh = :mahh ";
                    vSql += "        AND a.thangkt = :thangkt ";
                    vSql += "        AND a.namkt = :namkt ";
                    vSql += "        AND a.khocp = :khocp ";
                    vParams.Add(TextParam("mahh", pMaHH));
                    vParams.Add(TextParam("thangkt", pThang));
                    vParams.Add(TextParam("namkt", pNam));
                    vParams.Add(TextParam("khocp", pKhoCP));
                    vSql += "        AND a.toncuoi != 0 ";
                    vSql += "        AND a.uutien != '2' ";
                    vSql += "        AND a.xoa = 0 ";
                    vSql += "        AND coalesce(a.madv, '') = '' ";
                    vSql += " GROUP BY a.uutien, a.oid, a.mahh, b.tenhh, b.dvt, a.handung , a.solo,a.giavat,a.giaxuat,a.giabhyt, a.giakc, a.handung , a.solo";
                    // HAVING keeps only rows whose quantity after subtracting tamxuat is positive.
                    vSql += " HAVING sum(coalesce(a.toncuoi, 0) - coalesce(a.tamxuat,0)) > 0 ";
                    // Rows come ordered by uutien, then by a key built from handung (slashes
                    // removed, string reversed, right-padded to 8 with '0'), then by oid. For
                    // example, "ab/cdef" becomes "fedcba00".
                    vSql += " ORDER BY  a.uutien, RPAD(REVERSE(REPLACE(a.handung, '/', '')),8,'0'), a.oid ";
                }
                else
                {
                    vSql += " SELECT a.mahh,b.tenhh,b.dvt, " +
                                "  a.handung , a.solo, '' as visa, a.giavat,a.giaxuat, ";
                    vSql += "         coalesce(a.giabhyt,0) AS giabhyt, coalesce(a.giakc,0) AS giakc, ";
                    vSql += "         sum(coalesce(a.toncuoi, 0) - coalesce(a.tamxuat,0)) AS toncuoi ";
                    vSql += " FROM current.pstonkho a ";
                    vSql += " LEFT JOIN current.dmthuoc b ON a.mahh = b.mahh ";
                    vSql += " WHERE a.mahh = :mahh ";
                    vSql += "        AND a.thangkt = :thangkt ";
                    vSql += "        AND a.namkt = :namkt ";
                    vParams.Add(TextParam("mahh", pMaHH));
                    vParams.Add(TextParam("thangkt", pThang));
                    vParams.Add(TextParam("namkt", pNam));
                    vSql += "        AND a.toncuoi != 0 ";
                    vSql += "        AND a.uutien != '2' ";
                    vSql += "        AND a.xoa = 0 ";
                    vSql += "        AND coalesce(a.madv, '') = :madv ";
                    vParams.Add(TextParam("madv", pMaTT));
                    vSql += " GROUP BY a.uutien, a.oid, a.mahh ,b.tenhh ,b.dvt, a.handung, a.solo, a.giavat, a.giaxuat, a.giabhyt, a.giakc ";
                    vSql += " HAVING sum(coalesce(a.toncuoi, 0) - coalesce(a.tamxuat,0)) > 0 ";
                    vSql += " ORDER BY  a.uutien, RPAD(REVERSE(REPLACE(a.handung, '/', '')),8,'0'), a.oid ";
                }
            }
            catch
            {
                throw;
            }
            return FillTable(vSql, vParams.ToArray());
        }

        /// <summary>
        /// Returns the remaining quantity of item pMaHH for the month as sum(tondau+nhap-xuat)
        /// minus sum(tamxuat) over its rows with xoa = 0 and uutien other than '2'. A blank pMaTT
        /// filters by store pKhoCP with no madv; otherwise it filters by madv equal to pMaTT, as in
        /// GetCacLoHangHoa.
        /// </summary>
        public double GetHangHoaTonCuoi(string pThangkt, string pNamkt, string pMaHH
            , string pKhoCP, string pMaTT)
        {
            string vSql = "";
            System.Collections.Generic.List<Npgsql.NpgsqlParameter> vParams = new System.Collections.Generic.List<Npgsql.NpgsqlParameter>();
            if (pMaTT.Trim().Equals(""))
            {//Neu la cac kho
                vSql = " select sum(tondau+nhap-xuat) - sum(coalesce(tamxuat,0)) as toncuoi " +
                        " from current.pstonkho " +
                        " where mahh  = :mahh " +
                        "   and thangkt = :thangkt " +
                        "   and namkt   = :namkt " +
                        "   and khocp = :khocp " +
                        "   and coalesce(madv, '') = ''" +
                        "   and xoa = 0" +
                        "   and uutien != '2'" +
                        "   group by mahh";
                vParams.Add(TextParam("mahh", pMaHH.Trim()));
                vParams.Add(TextParam("thangkt", pThangkt));
                vParams.Add(TextParam("namkt", pNamkt));
                vParams.Add(TextParam("khocp", pKhoCP));
            }
            else
            {
                vSql = " select sum(tondau+nhap-xuat) - sum(coalesce(tamxuat,0)) as toncuoi " +
                        " from current.pstonkho " +
                        " where mahh  = :mahh " +
                        "   and thangkt = :thangkt " +
                        "   and namkt   = :namkt " +
                        "   and coalesce(madv, '') = :madv " +
                        "   and xoa = 0" +
                        "   and uutien != '2'" +
                        "   group by mahh";
                vParams.Add(TextParam("mahh", pMaHH.Trim()));
                vParams.Add(TextParam("thangkt", pThangkt));
                vParams.Add(TextParam("namkt", pNamkt));
                vParams.Add(TextParam("madv", pMaTT));
            }
            object vHangHoaTonCuoi = FirstValue(vSql, vParams.ToArray());
            return System.Convert.ToDouble(vHangHoaTonCuoi?.ToString() != "" ? vHangHoaTonCuoi : 0);
        }

        /// <summary>
        /// Like the shorter overload but narrowed to one lot. The doubles pGiaVAT and pGiaXuat are
        /// turned into decimals by NumberParam and must match giavat and giaxuat exactly. handung
        /// and solo are compared with NULL treated as empty, so an empty pHanDung matches rows with
        /// no handung.
        /// </summary>
        public double GetHangHoaTonCuoi(string pThangKT, string pNamKT, string pKhoCP, string pMaHH
            , double pGiaVAT, double pGiaXuat, string pHanDung, string pViSa, string pSoLo, string pMaTT)
        {
            string vSql = "";
            System.Collections.Generic.List<Npgsql.NpgsqlParameter> vParams = new System.Collections.Generic.List<Npgsql.NpgsqlParameter>();
            if (pMaTT.Trim().Equals(""))
            {
                vSql = " select sum(tondau+nhap-xuat) - sum(coalesce(tamxuat,0)) as toncuoi " +
                        " from current.pstonkho " +
                        " where mahh  = :mahh " +
                        "   and thangkt = :thangkt " +
                        "   and namkt   = :namkt " +
                        "   and khocp = :khocp " +
                        "   and giavat = :giavat" +
                        "   and giaxuat = :giaxuat" +
                        "   and coalesce(handung,'') = :handung" +
                        "   and coalesce(solo,'') = :solo" +
                        "   and coalesce(madv, '') = ''" +
                        "   and xoa = 0" +
                        "   and uutien != '2'" +
                        "   group by mahh";
                vParams.Add(TextParam("mahh", pMaHH.Trim()));
                vParams.Add(TextParam("thangkt", pThangKT));
                vParams.Add(TextParam("namkt", pNamKT));
                vParams.Add(NumberParam("giavat", pGiaVAT));
                vParams.Add(NumberParam("giaxuat", pGiaXuat));
                vParams.Add(TextParam("khocp", pKhoCP));
                vParams.Add(TextParam("handung", pHanDung));
                vParams.Add(TextParam("solo", pSoLo));
            }
            else
            {
                vSql = " select sum(tondau+nhap-xuat) - sum(coalesce(tamxuat,0)) as toncuoi " +
                        " from current.pstonkho " +
                        " where mahh  = :mahh " +
                        "   and thangkt = :thangkt " +
                        "   and namkt   = :namkt " +
                        "   and giavat = :giavat" +
                        "   and giaxuat = :giaxuat" +
                        "   and coalesce(handung,'') = :handung" +
                        "   and coalesce(solo,'') = :solo" +
                        "   and coalesce(madv, '') = :madv" +
                        "   and xoa = 0" +
                        "   and uutien != '2'" +
                        "   group by mahh";
                vParams.Add(TextParam("mahh", pMaHH.Trim()));
                vParams.Add(TextParam("thangkt", pThangKT));
                vParams.Add(TextParam("namkt", pNamKT));
                vParams.Add(NumberParam("giavat", pGiaVAT));
                vParams.Add(NumberParam("giaxuat", pGiaXuat));
                vParams.Add(TextParam("handung", pHanDung));
                vParams.Add(TextParam("solo", pSoLo));
                vParams.Add(TextParam("madv", pMaTT));
            }
            object vHangHoaTonCuoi = FirstValue(vSql, vParams.ToArray());
            // Same null and DBNull handling as the shorter overload: no row or a NULL sum gives 0.
            return System.Convert.ToDouble(vHangHoaTonCuoi?.ToString() != "" ? vHangHoaTonCuoi : 0);
        }

        /// <summary>
        /// Returns tenhh and dvt of item pHangHoa keyed by column name, or an empty Hashtable when
        /// the item is not found.
        /// </summary>
        public System.Collections.Hashtable GetHangHoa(string pHangHoa)
        {
            string vSql = "select tenhh,dvt from current.dmthuoc a " +
                            " where a.mahh = :mahh ";
            return FirstRow(vSql, TextParam("mahh", pHangHoa));
        }

        /// <summary>
        /// Lists psttthuoc pairs between pMaHH and every mahh already in pChiTiet, checking both
        /// directions and joining them with UNION, which drops duplicate rows. Each match adds a
        /// line "tenhh Cấp độ: capdo" ending in a newline. The result is empty when pChiTiet has no
        /// rows or nothing matches, and pChiTiet must have a mahh column.
        /// </summary>
        public string KiemTraTuongTacThuoc(System.Data.DataTable pChiTiet, string pMaHH)
        {
            string vResult = "";
            string vThuocTT = "";
            string vDmCapDo = "";
            string vDmThuoc = "";
            string vSql = "";
            System.Collections.Generic.List<string> vMaHangHoa = new System.Collections.Generic.List<string>();
            vThuocTT = "current.psttthuoc";
            vDmCapDo = "current.dmcapdo";
            vDmThuoc = "current.dmthuoc";
            if (pChiTiet.Rows.Count > 0)
            {
                foreach (System.Data.DataRow dr in pChiTiet.Rows)
                {
                    vMaHangHoa.Add(dr["mahh"].ToString());
                }
                // All codes travel as one text[] parameter tested with any(:dsmahh), so the
                // statement text stays the same however many rows pChiTiet has.
                Npgsql.NpgsqlParameter vDsMaHH = new Npgsql.NpgsqlParameter("dsmahh", NpgsqlTypes.NpgsqlDbType.Array | NpgsqlTypes.NpgsqlDbType.Text);
                vDsMaHH.Value = vMaHangHoa.ToArray();
                vSql =  " select distinct tt.mahhtt as mahh, dm.tenhh, cd.diengiai as capdo " +
                        " from " + vThuocTT + " tt " +
                        " left outer join " + vDmCapDo + " cd on tt.capdo = cd.capdo " +
                        " left outer join " + vDmThuoc + " dm on tt.mahhtt = dm.mahh " +
                        " where tt.mahh = :mahh   " +
                        "     and tt.mahhtt = any(:dsmahh)" +
                        " union " +
                        " select distinct tt.mahh, dm.tenhh, cd.diengiai as capdo" + 
                        " from " + vThuocTT + " tt " +
                        " left outer join " + vDmCapDo + " cd on tt.capdo = cd.capdo " +
                        " left outer join " + vDmThuoc + " dm on tt.mahh = dm.mahh " +
                        " where tt.mahhtt = :mahh  " +
                        "     and tt.mahh = any(:dsmahh)";
                System.Data.DataTable vDataTable = FillTable(vSql, TextParam("mahh", pMaHH), vDsMaHH);
                if (vDataTable.Rows.Count == 0)
                {
                    vResult = "";
                }
                else
                    foreach (System.Data.DataRow dr in vDataTable.Rows)
                    {
                        // A NULL tenhh or capdo from the outer joins arrives as DBNull, whose
                        // ToString gives an empty string.
                        vResult = vResult + dr["tenhh"].ToString() + " Cấp độ: " + dr["capdo"].ToString() + "\n";
                    }
            }
            return vResult;
        }
        /// <summary>
        /// Tells whether at least one pstonkho row with xoa = 0 exists for this exact lot: item,
        /// month, year, both prices, handung and solo. A blank pMaTT restricts it to store pKhoCP
        /// with no madv; otherwise to madv equal to pMaTT.
        /// </summary>
        public bool KiemTraLoTonKho(string pThang, string pNam, string pMaHH, object pGiaVat
            , object pGiaXuat, string pHanDung, string pSoLo, string pViSa, string pKhoCP, string pMaTT)
        {
            bool checking = false;
            string vSql = "";
            System.Collections.Generic.List<Npgsql.NpgsqlParameter> vParams = new System.Collections.Generic.List<Npgsql.NpgsqlParameter>();
            if (pMaTT.Trim().Equals(""))
            {
                vSql = " SELECT *" +
                        " FROM current.pstonkho" +
                        " WHERE khocp    = :khocp " +
                        "   and thangkt = :thangkt " +
                        "   and namkt   = :namkt " +
                        "   and xoa = 0 " +
                        "   and mahh    = :mahh " +
                        "   and giavat  = :giavat" +
                        "   and giaxuat =  :giaxuat" +
                        "   and coalesce(handung,'')=:handung" +
                        "   and coalesce(solo,'')=:solo" +
                        "   and coalesce(madv,'') = ''";
                // Branch-specific parameters are added here and the shared ones after the if.
                // Every placeholder is named, so the order of the Add calls does not matter.
                vParams.Add(TextParam("khocp", pKhoCP));
            }
            else
            {
                vSql = " SELECT *" +
                        " FROM current.pstonkho" +
                        " WHERE thangkt = :thangkt " +
                        "   and namkt   = :namkt " +
                        "   and xoa = 0 " +
                        "   and mahh    = :mahh " +
                        "   and giavat  = :giavat" +
                        "   and giaxuat =  :giaxuat" +
                        "   and coalesce(handung,'')=:handung" +
                        "   and coalesce(solo,'')=:solo" +
                        "   and coalesce(madv,'') = :madv";
                vParams.Add(TextParam("madv", pMaTT));
            }
            vParams.Add(TextParam("thangkt", pThang));
            vParams.Add(TextParam("namkt", pNam));
            vParams.Add(TextParam("mahh", pMaHH));
            vParams.Add(NumberParam("giavat", pGiaVat));
            vParams.Add(NumberParam("giaxuat", pGiaXuat));
            vParams.Add(TextParam("handung", pHanDung));
            vParams.Add(TextParam("solo", pSoLo));
            System.Collections.Hashtable vResultKT = FirstRow(vSql, vParams.ToArray());
            if (vResultKT.Count > 0)
                checking = true;
            else
                checking = false;
            return checking;
        }

        //So sanh so luong nhap voi ton cua lo: true khi toncuoi >= tamxuat + so luong nhap
        public bool Compare2Colums(double pSoluong, string pKhoCP, string pSoHD, string pMaHH, object pGiaVat
            , object pGiaXuat, string pHandung, string pSoLo, string pVisa
            , string pThangKT, string pNamKT, string pMaTT)
        {
            // Returns true when a matching row satisfies toncuoi >= coalesce(tamxuat,0) +
            // pSoluong. For example, toncuoi 10 and tamxuat 3 pass for pSoluong 7 (10 >= 10) and
            // fail for 8. Store and madv filtering follow the same blank-pMaTT rule as
            // KiemTraLoTonKho.
            bool checking = false;
            string vSql = "";
            System.Collections.Generic.List<Npgsql.NpgsqlParameter> vParams = new System.Collections.Generic.List<Npgsql.NpgsqlParameter>();
            if (pMaTT.Trim().Equals(""))
            {
                // The selected columns matter only in that a row comes back, since the result is
                // judged by Count; the second column is tamxuat plus :soluong.
                vSql = " SELECT toncuoi, tamxuat " + " + :soluong" +
                        " FROM current.pstonkho" +
                        " WHERE khocp    = :khocp " +
                        "   and thangkt = :thangkt " +
                        "   and namkt   = :namkt " +
                        "   and xoa = 0 " +
                        "   and mahh    = :mahh " +
                        "   and giavat  = :giavat" +
                        "   and giaxuat =  :giaxuat" +
                        "   and coalesce(handung,'')=:handung" +
                        "   and coalesce(solo,'')=:solo" +
                        "   and coalesce(madv,'') = ''" +
                        "   and toncuoi >= coalesce(tamxuat,0) + :soluong";
                vParams.Add(TextParam("khocp", pKhoCP));
            }
            else
            {
                vSql = " SELECT toncuoi, tamxuat " + " + :soluong" +
                    " FROM current.pstonkho" +
                        " WHERE thangkt = :thangkt " +
                        "   and namkt   = :namkt " +
                        "   and xoa = 0 " +
                        "   and mahh    = :mahh " +
                        "   and giavat  = :giavat" +
                        "   and giaxuat =  :giaxuat" +
                        "   and coalesce(handung,'')=:handung" +
                        "   and coalesce(solo,'')=:solo" +
                        "   and coalesce(madv,'') = :madv" +
                        "   and toncuoi >= coalesce(tamxuat,0) + :soluong";
                vParams.Add(TextParam("madv", pMaTT));
            
            }
            vParams.Add(TextParam("thangkt", pThangKT));
            vParams.Add(TextParam("namkt", pNamKT));
            vParams.Add(TextParam("mahh", pMaHH));
            vParams.Add(NumberParam("giavat", pGiaVat));
            vParams.Add(NumberParam("giaxuat", pGiaXuat));
            vParams.Add(TextParam("handung", pHandung));
            vParams.Add(TextParam("solo", pSoLo));
            // soluong is a single Numeric parameter used twice in the statement: in the select
            // list and in the WHERE test.
            vParams.Add(NumberParam("soluong", pSoluong));
            System.Collections.Hashtable vResultKT = FirstRow(vSql, vParams.ToArray());
            
            if (vResultKT.Count > 0)
                checking = true;
            else
                checking = false;
            return checking;
        }
        #endregion Get file dùng chung
        /// <summary>
        /// Turns a two-column object array into parameters, with column 0 as the name (null becomes
        /// "") and column 1 as the value. For example, {{"mahh","A"},{"sl",3}} yields mahh="A" and
        /// sl=3. No type is set, so Npgsql infers it from each value.
        /// </summary>
        public sealed class CreateParameters
        {
            public static Npgsql.NpgsqlParameter[] ParamArray(object[,] p)
            {
                Npgsql.NpgsqlParameter[] npgsqlParameters = new Npgsql.NpgsqlParameter[p.GetLength(0)];
                for (int i = 0; i < p.GetLength(0); i++)
                {
                    Npgsql.NpgsqlParameter vTmp = new Npgsql.NpgsqlParameter();
                    vTmp.ParameterName = p[i, 0]?.ToString() ?? "";
                    vTmp.Value = p[i, 1];
                    npgsqlParameters[i] = vTmp;
                }
                return npgsqlParameters;
            }
        }

        // Sử dụng trong lập trình
        public string strSchema = "current.";
    }
}
