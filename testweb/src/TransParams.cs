/*
 * Holds an SQL string with its list of named parameters, both set by the constructor.
 */
using System.Collections.Generic;

public class TransParams
{
    public string sql = string.Empty;
    public List<dsParams> l_dp = new List<dsParams>();

    public TransParams(string _sql, List<dsParams> _l_dp)
    {
        sql = _sql;
        l_dp = _l_dp;
    }
}
