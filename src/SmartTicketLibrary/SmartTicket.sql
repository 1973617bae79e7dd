-- SmartTicket: the SQL Server tables and columns that SmartTicketLibrary reads and writes.
-- Times of day are datetime on 1900-01-01; durations are datetime from 1900-01-01.

CREATE TABLE dbo.Lotacoes (
    IDLotacao int IDENTITY(1,1) PRIMARY KEY,
    Lotacao int
);

CREATE TABLE dbo.Eventos (
    IDEvento int IDENTITY(1,1) PRIMARY KEY,
    IDLotacao int
);

CREATE TABLE dbo.Tarifas (
    IDTarifa int IDENTITY(1,1) PRIMARY KEY,
    Descricao nvarchar(100),
    QuotaValida int,
    IDEvento int,
    ValidadeIni datetime,
    ValidadeFim datetime,
    HoraInicio datetime,
    HoraFim datetime,
    HoraInicioAbertura datetime,
    Activa bit,
    ValidarEntradas bit,
    ValidarSaidas bit,
    EntradasIlimitadas bit,
    IDPerfilAcesso int,
    Tipo nvarchar(1),
    CodigoExportacao nvarchar(50),
    IDEntidade int
);

CREATE TABLE dbo.TiposTitulo (
    IDTipoTitulo int IDENTITY(1,1) PRIMARY KEY,
    NumeroEntradas int,
    EntradaDia bit,
    Entrada1Dia bit,
    ExpirarEntradas bit,
    Ativar2Reles bit,
    ValidadeDias int,
    ValidarTerminaisCancela bit,
    ValidarDatas bit,
    ValidarHoras bit,
    ValidarDataInicio datetime,
    ValidarDataFim datetime,
    ValidarHoraInicio datetime,
    ValidarHoraFim datetime,
    ValidarEmissao bit,
    CodigoExportacao nvarchar(50)
);

CREATE TABLE dbo.TiposTituloDiasSemana (
    IDTipoTitulo int,
    DiaSemana int,
    HoraInicio datetime,
    HoraFim datetime
);

CREATE TABLE dbo.TarifasLinhas (
    IDTarifaLinha int IDENTITY(1,1) PRIMARY KEY,
    IDTarifa int,
    IDTipoTitulo int,
    IDSector int
);

CREATE TABLE dbo.Titulos (
    IDTitulo int IDENTITY(1,1) PRIMARY KEY,
    Code nvarchar(50),
    Data datetime,
    Hora datetime,
    TipoTitulo nvarchar(50),
    IDTarifa int,
    Tarifa nvarchar(100),
    TipoTarifa nvarchar(10),
    TipoPagamento nvarchar(50),
    ValorIVA decimal(10,2),
    Valor decimal(10,2),
    Duracao datetime,
    IDCliente int,
    IDFactura int,
    IDVisitante int,
    Utilizador nvarchar(50),
    PontoVenda nvarchar(50),
    NumImpressoes int,
    TipoLotacao nvarchar(50),
    IDEntidade int,
    Saldo int,
    Eliminado bit,
    IDTarifaLinha int,
    IDSocio int,
    IDLugar int,
    Porta nvarchar(20),
    Lotacao nvarchar(50),
    Sector nvarchar(50),
    Fila nvarchar(20),
    Lugar nvarchar(20),
    ValidadeDataInicio datetime,
    ValidadeDataFim datetime,
    ValidadeHoraInicio datetime,
    ValidadeHoraFim datetime
);

CREATE TABLE dbo.TitulosImportados (
    IDEvento int,
    Code nvarchar(50)
);

CREATE TABLE dbo.Horarios (
    IDHorario int IDENTITY(1,1) PRIMARY KEY
);

CREATE TABLE dbo.HorariosLinhas (
    IDHorarioLinha int IDENTITY(1,1) PRIMARY KEY,
    IDHorario int,
    DiaInicio int,
    DiaFim int,
    HoraInicio datetime,
    HoraFim datetime,
    Sunday bit,
    Monday bit,
    Tuesday bit,
    Wednesday bit,
    Thursday bit,
    Friday bit,
    Saturday bit
);

CREATE TABLE dbo.ZonasAcesso (
    IDZonaAcesso int IDENTITY(1,1) PRIMARY KEY,
    Descricao nvarchar(100),
    IDHorario int,
    Entrada bit,
    Saida bit
);

CREATE TABLE dbo.Terminais (
    IDTerminal int IDENTITY(1,1) PRIMARY KEY,
    Nome nvarchar(100),
    Endereco nvarchar(50),
    Modelo nvarchar(20),
    NumeroSerie nvarchar(20),
    Activo bit,
    IDZonaAcesso int,
    Entrada bit,
    Saida bit,
    Bilhetica bit,
    Acessos bit,
    InverterSentidosAbertura bit,
    TempoAbertura int,
    Cancela bit,
    AtivarModoCiclico bit,
    Leitor1 int,
    Leitor2 int,
    Leitor1Hexadecimal bit,
    Leitor2Hexadecimal bit,
    Leitor1TipoPassagem nvarchar(20),
    Leitor2TipoPassagem nvarchar(20),
    ReleAberturaPorta int,
    LeitorAberturaPorta int
);

CREATE TABLE dbo.TerminaisEntradasTitulos (
    IDEntrada int IDENTITY(1,1) PRIMARY KEY,
    IDTitulo bigint,
    IDTarifaLinha int,
    IDTerminal int,
    IDEntidade int,
    DataEntrada datetime,
    HoraEntrada datetime,
    DataSaida datetime,
    HoraSaida datetime,
    Duracao datetime
);

CREATE TABLE dbo.TerminaisEventos (
    Data datetime,
    Hora datetime,
    Cartao nvarchar(50),
    Evento nvarchar(200),
    IDTerminal int
);

CREATE TABLE dbo.TerminaisMarcacoesAcesso (
    IDFuncionario int,
    IDCliente int,
    IDSocio int,
    Data datetime,
    Hora datetime,
    Cartao nvarchar(50),
    Tipo nvarchar(2),
    MarcacaoValida bit,
    IDTerminal int
);

CREATE TABLE dbo.PerfisAcesso (
    IDPerfilAcesso int IDENTITY(1,1) PRIMARY KEY,
    Nome nvarchar(50),
    Descricao nvarchar(100),
    SoPermitirEntradas bit,
    NaoAntipassback bit
);

CREATE TABLE dbo.PerfisAcessoZonas (
    IDPerfilAcesso int,
    IDZonaAcesso int
);

CREATE TABLE dbo.Funcionarios (
    IDFuncionario int IDENTITY(1,1) PRIMARY KEY,
    Nome nvarchar(100),
    IDEntidade int,
    Cartao nvarchar(50),
    CartaoAlternativo nvarchar(50),
    IDPerfilAcesso int,
    IDHorario int,
    NaoAntipassback bit,
    Activo bit,
    Fotografia varbinary(max)
);

CREATE TABLE dbo.Socios (
    IDSocio int IDENTITY(1,1) PRIMARY KEY,
    Nome nvarchar(100),
    IDEntidade int,
    Cartao nvarchar(50),
    CartaoAlternativo nvarchar(50),
    PermitirBilhetica bit,
    IDPerfilAcesso int,
    Activo bit
);

CREATE TABLE dbo.Clientes (
    IDCliente int IDENTITY(1,1) PRIMARY KEY,
    Nome nvarchar(100),
    IDEntidade int,
    Cartao nvarchar(50),
    IDPerfilAcesso int,
    CarregamentoEntradas bit,
    NumeroEntradas int,
    CarregamentosSaldo bit,
    Saldo datetime,
    Activo bit,
    Fotografia varbinary(max)
);

CREATE TABLE dbo.ZonasAcessoTempos (
    IDZonaAcessoTempo int IDENTITY(1,1) PRIMARY KEY,
    IDZonaAcesso int,
    IDFuncionario int,
    IDCliente int,
    IDEntidade int,
    Data datetime,
    Entrada datetime,
    Saida datetime,
    Duracao datetime
);

CREATE TABLE dbo.PontosVenda (
    IDPontoVenda int IDENTITY(1,1) PRIMARY KEY,
    Descricao nvarchar(100)
);

CREATE TABLE dbo.PontosVendaMovimentos (
    IDPontoVendaMovimento int IDENTITY(1,1) PRIMARY KEY,
    PontoVenda nvarchar(100),
    IDCaixa int,
    Utilizador nvarchar(50),
    Data datetime,
    Hora datetime,
    Movimento nvarchar(100),
    Sinal nvarchar(1),
    Moeda bit,
    Quantidade int,
    Valor decimal(10,2),
    Sangria bit
);

CREATE TABLE dbo.Utilizadores (
    IDUtilizador int IDENTITY(1,1) PRIMARY KEY,
    Nome nvarchar(50),
    Password nvarchar(50)
);

CREATE TABLE dbo.UtilizadoresMarcacoes (
    IDUtilizador int,
    Data datetime,
    Hora datetime,
    Codigo nvarchar(50),
    Tipo int
);
