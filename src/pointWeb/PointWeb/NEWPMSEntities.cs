/*
 * Exposes two lookup tables from MySQL as entity sets. Each read of SYS_keytype or POS_keyfunc
 * runs a fresh select through mainfunc.Query and maps each row by column position. Dispose has
 * nothing to release, since Query opens and closes its own connection.
 */
using System;
using System.Collections.Generic;
using mainlib;

// The entity sets the page reads, through ADO.NET on the NEWPMSEntities connection string.
public class NEWPMSEntities : IDisposable
{
    public IEnumerable<SYS_keytype> SYS_keytype =>
        mainfunc.Query("select CODE_ID, CODE_TEXT from SYS_keytype", r => new SYS_keytype { CODE_ID = r.GetString(0), CODE_TEXT = r.GetString(1) });

    public IEnumerable<POS_keyfunc> POS_keyfunc =>
        mainfunc.Query("select FUNCODE, FUNDESC from POS_keyfunc", r => new POS_keyfunc { FUNCODE = r.GetInt32(0), FUNDESC = r.GetString(1) });

    public void Dispose() { }
}

public class SYS_keytype
{
    public string CODE_ID { get; set; }
    public string CODE_TEXT { get; set; }
}

public class POS_keyfunc
{
    public int FUNCODE { get; set; }
    public string FUNDESC { get; set; }
}
