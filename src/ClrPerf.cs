/*
 * Plans production for each product from weekly sales forecasts and streams the plan to the SQL
 * Server pipe. ProdSched_MemLow_DataHigh_SO loads product names and a per-product cost factor,
 * then reads forecast rows grouped by PID. For each product, GetCij fills a matrix of run costs,
 * and GetFk_SO, called from the last period backwards, fills the minimum costs Fk and each
 * period's next run start jSeq. The runs are then sent as rows of product, start week and total
 * quantity.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using Microsoft.SqlServer.Server;

public class ClrPerf 
{
	public const int MAXPRODUCTS = 101;
	/// <summary>
	/// Arrays are indexed up to startIndex + numWeeks + 1, so numWeeks must stay below MAXWEEKS -
	/// 2; with 200 weeks the top index is 202.
	/// </summary>
	public const int MAXWEEKS = 210;
	public const int MAXNAME = 256;

	private static void Main()
	{
		using (SqlConnection conn = new SqlConnection("Integrated Security=SSPI;database=ClrPerfDB"))
		{
			SqlDateTime startDate = new SqlDateTime(2004, 4, 1);
			
			conn.Open();
			ProdSched_MemLow_DataHigh_SO(conn, startDate, 200, 75);
		}
	}

	#region No MDS
	public static int ProdSched_MemLow_DataHigh_SO(
		SqlConnection conn, 
		SqlDateTime startDate, 
		int numWeeks, 
		int K)
	{
		SqlDateTime[] weeks = new SqlDateTime[MAXWEEKS];
		int[] quantities;
		int[][] Cij = new int[MAXWEEKS][];
		for (int i = 0; i < MAXWEEKS; i++) Cij[i] = new int[MAXWEEKS];

		int[] Fk = new int[MAXWEEKS];
		int[] jSeq = new int[MAXWEEKS];
		int nCntProducts = 0;
		int productPID;
		int startIndex;
		int currProductID;
		int[] productIDs = new int[MAXPRODUCTS];
		SqlChars[] productNames = new SqlChars[MAXPRODUCTS];
		SqlDataReader reader;
		bool hasRows = true;
		int nextPeriod, lastPeriod, total;
		object[] row = new object[3];
		SqlMetaData[] metaData = new SqlMetaData[3];

		#region load products
		SqlCommand cmd = new SqlCommand();
		cmd.Connection = conn;
		cmd.CommandText = "SELECT * from t_Products ORDER BY PID";
		reader = cmd.ExecuteReader();
		while (reader.Read() && nCntProducts < MAXPRODUCTS)
		{
			productNames[nCntProducts] = reader.GetSqlChars(1);
			// Column 2 is later passed to GetCij as the multiplier h.
			productIDs[nCntProducts] = reader.GetInt32(2);
			nCntProducts++;
		} // while (reader.Read() && nCntProducts < MAXPRODUCTS)
		reader.Close();
		// Reset so it now counts forecast product groups; the nth group is paired by position with
		// the nth product row, so both tables must list the same PIDs in the same order.
		nCntProducts = 0;
		cmd.Dispose();
		#endregion

		cmd = new SqlCommand();
		cmd.Connection = conn;
		cmd.CommandText = "select * from t_SalesForecast ORDER BY PID, WeekDate";
		reader = cmd.ExecuteReader();
		hasRows = reader.Read();

		metaData[0] = new SqlMetaData("Product", SqlDbType.NVarChar, ClrPerf.MAXNAME);
		metaData[1] = new SqlMetaData("Period", SqlDbType.DateTime);
		metaData[2] = new SqlMetaData("Quantity", SqlDbType.Int);
		SqlDataRecord record = new SqlDataRecord(metaData);
		SqlContext.Pipe.SendResultsStart(record);

		while(hasRows)
		{
			productPID = currProductID = reader.GetInt32(0);
			// Week indices start at 1 to match startIndex; weeks with no forecast row keep
			// quantity zero.
			int week = 1;
			quantities = new int[MAXWEEKS];
			// Rows arrive ordered by PID then WeekDate, so this loop takes one product's
			// consecutive weeks, whose PID productPID holds.
			while (currProductID == productPID)
			{
				weeks[week] = reader.GetSqlDateTime(1);				
				quantities[week] = reader.GetInt32(2);
				week++;
				hasRows = reader.Read();
				if (!hasRows) break;
				currProductID = reader.GetInt32(0);
			}
			startIndex = 1;

			#region build cache
			for (int i = startIndex; i < startIndex + numWeeks; i++)
			{
				for (int j = i + 1; j <= startIndex + numWeeks + 1; j++)
				{
					// Cij[i][j] is the cost of a single run in week i that covers weeks i to j-1.
					Cij[i][j] = GetCij(quantities, i, j, K, productIDs[nCntProducts]);
				}
			}
			#endregion

			#region complete SO alogorithm
			// Runs backwards so every Fk of a later period is already set when GetFk_SO reads it.
			for (int k = startIndex + numWeeks + 1; k >= startIndex; k--)
			{
				jSeq[k] = GetFk_SO(k, startIndex + numWeeks, Cij, Fk);			
			}
			#endregion
			#region send data to pipe
			// The inner loop advances i to jSeq[i], so each pass covers one production run and total
			// sums that run's quantity.
			for (int i = startIndex; i < startIndex + numWeeks; )
			{
				nextPeriod = i;
				lastPeriod = jSeq[i];
				// For example, jSeq[1] = 4 sends one row dated weeks[1] with the sum of quantities
				// 1 to 3, then resumes at week 4.
				for (total = 0; i < lastPeriod; )
					total += quantities[i++];
				row[0] = productNames[nCntProducts];
				row[1] = weeks[nextPeriod];
				row[2] = total;
				record.SetValues(row);
				SqlContext.Pipe.SendResultsRow(record);
			}
			#endregion
			nCntProducts++;
		} // while(hasRows)
		SqlContext.Pipe.SendResultsEnd();
		reader.Close();
		cmd.Dispose();
		return 0;
	}

	/// <summary>
	/// Setup cost K plus (m - i) * h * quantities[m] for each week m from i+1 to j-1; for example,
	/// i=1, j=3, K=75, h=2 and quantities[2]=10 give 20 + 75 = 95.
	/// </summary>
	private static int GetCij(int[] quantities, int i, int j, int K, int h) 
	{
		if (j == i + 1) return K;
		return (j - 1 - i) * h * quantities[j - 1] + GetCij(quantities, i, j - 1, K, h);
	}

	/// <summary>
	/// Fk[k] becomes the least Cij[k][t] + Fk[t] over t from k+1 to n+1, and the first t that
	/// reaches it is returned as the next run start; period n+1 ends the plan at cost zero.
	/// </summary>
	private static int GetFk_SO(int k, int n, int[][] Cij, int[] Fk)
	{
		int tmpK = k + 1;
		int lastFk = tmpK;

		if (k == n + 1) {
			Fk[k] = 0;
			return tmpK;
		} 

		Fk[k] = Cij[k][tmpK] + Fk[tmpK];
		for (; k <= n; k++) {
			for (tmpK = k + 1; tmpK <= n + 1; tmpK++) {
				// Only a strict improvement replaces the current best, so on a tie the earlier t
				// is kept.
				if (Cij[k][tmpK] + Fk[tmpK] >= Fk[k]) {
					continue;
				}
				lastFk = tmpK;
				Fk[k] = Cij[k][tmpK] + Fk[tmpK];
			}             
		}     
		return lastFk;
	}
	#endregion // MDS
}
