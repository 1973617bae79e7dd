-- Demo data for the SQL Server stand-in: one terminal of each model on loopback addresses, a zone with an
-- all-day schedule, a ticket tariff valid now, a BlueTicket tariff (event 900, see stubs/BlueTicket/bilhetes.txt),
-- an employee card 100001 and a client card 200001, the user admin/admin and cash movements.
-- Tickets are read by their code after the issue date and time: 000000000000000000000001 .. 3.

INSERT INTO dbo.Lotacoes (Lotacao) VALUES (1000);
INSERT INTO dbo.Eventos (IDLotacao) VALUES (1);

INSERT INTO dbo.Horarios DEFAULT VALUES;
INSERT INTO dbo.HorariosLinhas (IDHorario, DiaInicio, DiaFim, HoraInicio, HoraFim, Sunday, Monday, Tuesday, Wednesday, Thursday, Friday, Saturday)
VALUES (1, 1, 31, '00:00:00', '23:59:59', 1, 1, 1, 1, 1, 1, 1);
INSERT INTO dbo.ZonasAcesso (Descricao, IDHorario, Entrada, Saida) VALUES ('Recinto', 1, 0, 0);

INSERT INTO dbo.Terminais (Nome, Endereco, Modelo, NumeroSerie, Activo, IDZonaAcesso, Entrada, Saida, Bilhetica, Acessos, InverterSentidosAbertura, TempoAbertura, Cancela, AtivarModoCiclico, Leitor1, Leitor2, Leitor1Hexadecimal, Leitor2Hexadecimal, Leitor1TipoPassagem, Leitor2TipoPassagem, ReleAberturaPorta, LeitorAberturaPorta) VALUES
('Porta Norte', '127.0.0.2', 'NuxIO', NULL, 1, 1, 1, 1, 1, 1, 0, 1, 0, 0, 0, 1, 0, 0, '', '', 1, 1),
('Ecra Sul', '127.0.0.3', 'NuxVirtual', NULL, 1, 1, 1, 0, 1, 1, 0, 1, 0, 0, 0, 1, 0, 0, '', '', 1, 1),
('Torniquete Este', '127.0.0.4', 'T1000', NULL, 1, 1, 1, 1, 1, 1, 0, 1, 0, 0, 0, 1, 0, 0, 'LeftPassage', 'RightPassage', 1, 1),
('Porta Oeste', '127.0.0.5', 'S-IO II', '223000001', 1, 1, 1, 0, 1, 1, 0, 3, 0, 0, 0, 1, 0, 0, '', '', 1, 1);

INSERT INTO dbo.Tarifas (Descricao, QuotaValida, IDEvento, ValidadeIni, ValidadeFim, HoraInicio, HoraFim, HoraInicioAbertura, Activa, ValidarEntradas, ValidarSaidas, EntradasIlimitadas, Tipo, CodigoExportacao, IDEntidade) VALUES
('Bilhete Geral', 1000, 1, '2020-01-01', '2099-12-31', '00:00:00', '23:59:59', '00:00:00', 1, 1, 1, 0, 'S', NULL, 1),
('BlueTicket', 1000, 1, '2020-01-01', '2099-12-31', '00:00:00', '23:59:59', '00:00:00', 1, 1, 1, 0, 'S', '900', 1);
INSERT INTO dbo.TiposTitulo (NumeroEntradas, EntradaDia, Entrada1Dia, ExpirarEntradas, Ativar2Reles, CodigoExportacao) VALUES
(1, 0, 0, 0, 0, NULL),
(1, 0, 0, 0, 0, 'B');
INSERT INTO dbo.TarifasLinhas (IDTarifa, IDTipoTitulo) VALUES (1, 1), (2, 2);
INSERT INTO dbo.Titulos (Code, Data, Hora, TipoTitulo, IDTarifa, Tarifa, TipoTarifa, Valor, IDEntidade, Saldo, Eliminado, IDTarifaLinha) VALUES
('20260115100000000000000000000000000001', '2026-01-15', '10:00:00', 'Normal', 1, 'Bilhete Geral', 'T1', 10.00, 1, 1, 0, 1),
('20260115100000000000000000000000000002', '2026-01-15', '10:00:00', 'Normal', 1, 'Bilhete Geral', 'T1', 10.00, 1, 1, 0, 1),
('20260115100000000000000000000000000003', '2026-01-15', '10:00:00', 'Normal', 1, 'Bilhete Geral', 'T1', 10.00, 1, 1, 0, 1);

INSERT INTO dbo.PerfisAcesso (Nome, Descricao, SoPermitirEntradas, NaoAntipassback) VALUES ('Geral', 'Acesso geral', 0, 0);
INSERT INTO dbo.PerfisAcessoZonas (IDPerfilAcesso, IDZonaAcesso) VALUES (1, 1);
INSERT INTO dbo.Funcionarios (Nome, IDEntidade, Cartao, CartaoAlternativo, IDPerfilAcesso, NaoAntipassback, Activo) VALUES ('Ana Silva', 1, '100001', '', 1, 0, 1);
INSERT INTO dbo.Clientes (Nome, IDEntidade, Cartao, IDPerfilAcesso, CarregamentoEntradas, NumeroEntradas, Activo) VALUES ('Rui Costa', 1, '200001', 1, 0, 0, 1);

INSERT INTO dbo.Utilizadores (Nome, Password) VALUES ('admin', 'admin');

INSERT INTO dbo.PontosVenda (Descricao) VALUES ('Bilheteira 1'), ('Bilheteira 2');
INSERT INTO dbo.PontosVendaMovimentos (PontoVenda, IDCaixa, Utilizador, Data, Hora, Movimento, Sinal, Moeda, Quantidade, Valor, Sangria) VALUES
('Bilheteira 1', 1, 'admin', '2026-01-15', '09:00:00', 'Abertura de caixa', 'C', 1, 10, 5.00, 0),
('Bilheteira 1', 1, 'admin', '2026-01-15', '10:00:00', 'Bilhetes a emitir', 'C', 0, 3, 10.00, 0),
('Bilheteira 1', 1, 'admin', '2026-01-15', '18:00:00', 'Sangria', 'D', 1, 4, 5.00, 1),
('Bilheteira 2', 2, 'admin', '2026-01-15', '11:00:00', 'Bilhetes a emitir', 'C', 0, 2, 20.00, 0);
