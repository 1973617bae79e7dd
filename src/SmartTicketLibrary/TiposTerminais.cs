namespace SmartTicketLibrary
{
    /// <summary>
    /// Modelos de terminal (coluna Modelo da tabela Terminais; 'S-IO II' é SIOII)
    /// </summary>
    public enum TiposTerminais { NuxIO, NuxVirtual, PDA, T1000, COM, SIOII }

    /// <summary>
    /// Tipos de software que o validador serve
    /// </summary>
    public enum TiposSoftware { Ticket }
}
