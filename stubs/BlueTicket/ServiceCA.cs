// Stand-in for the BlueTicket web service and its generated proxy (namespace SmartTicketLibrary.pt.blueticket.www).
// It answers from a data file of lines "code;IDEvento" (bilhetes.txt beside the program, or the file named by
// the BLUETICKET_DATA setting in the environment): a listed code is OK once and used after that, an unknown
// code is not found, and the service is offline when the file is missing.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;

namespace SmartTicketLibrary.pt.blueticket.www
{
    public enum StatusCA { Bilhete_OK_Entrada, Bilhete_Ja_Utilizado, Bilhete_Nao_Encontrado }

    public class tTicketStatus
    {
        public StatusCA vStatusID;
        public string vStatusIDDescritivo;
        public int IDEvento;
    }

    public class ServiceCA
    {
        private static readonly HashSet<string> _hUtilizados = new HashSet<string>();

        public ICredentials Credentials;

        private static string Ficheiro
        {
            get { return Environment.GetEnvironmentVariable("BLUETICKET_DATA") ?? Path.Combine(Path.GetDirectoryName(typeof(ServiceCA).Assembly.Location), "bilhetes.txt"); }
        }

        public bool caAlive()
        {
            return Credentials != null && File.Exists(Ficheiro);
        }

        public tTicketStatus caCheckTicket(string strCode)
        {
            tTicketStatus status = new tTicketStatus();
            status.vStatusID = StatusCA.Bilhete_Nao_Encontrado;
            status.vStatusIDDescritivo = "Bilhete não encontrado";
            foreach (string strLinha in File.ReadAllLines(Ficheiro))
            {
                string[] campos = strLinha.Split(';');
                if (campos.Length < 2 || campos[0].Trim() != strCode)
                    continue;
                status.IDEvento = Convert.ToInt32(campos[1]);
                lock (_hUtilizados)
                {
                    if (_hUtilizados.Add(strCode))
                    {
                        status.vStatusID = StatusCA.Bilhete_OK_Entrada;
                        status.vStatusIDDescritivo = "Bilhete OK";
                    }
                    else
                    {
                        status.vStatusID = StatusCA.Bilhete_Ja_Utilizado;
                        status.vStatusIDDescritivo = "Bilhete já utilizado";
                    }
                }
            }
            return status;
        }
    }
}
