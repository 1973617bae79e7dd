/*
 * Keeps process-wide settings and services in static fields and provides logging and database
 * setup for the other classes. SetConnection reads server settings from the registry, stores the
 * resulting connection string in strConnectionString and returns a connection. LoadTables and the
 * tariff form open their own connections from that string, so SetConnection has to run before
 * them. WriteErrorLog shows each message in the lboxEventos list box and appends it to a log file.
 */
using System;
using System.Data.SqlClient;
using System.Windows.Forms;
using System.Collections;
using System.IO;
using Microsoft.Win32;
using TurnStileAPI;
using NuxIOAPI;

namespace SmartTicketLibrary
{
    public class AValidatorObjects
    {
        /// <summary>
        /// Must hold a ListBox whose handle is created before WriteErrorLog is first called, since
        /// every log line is marshalled to it.
        /// </summary>
        public static ListBox lboxEventos;
        public static string strConnectionString = "";
        public static T1000 _T1000 = null;
        public static NuxIO _NuxIO = null;
        public static ArrayList _arCodigosRepetidos = new ArrayList();
        public static TiposSoftware _TipoSoftware = TiposSoftware.Ticket;
        public static decimal _nIgnorarCodigoRepetido = 2;
        public static bool _bEntradasIlimitadasAutorizados = false;
        public static bool _bProcessarCodigo = false;
        public static bool _bBilhetesBlueTicket = false;
        public static bool _bDesligarAcessosLivres = false;
        public static bool _bNaoRegistarPassagens = false;
        public static decimal _nBarcodeBilhetes = 24;
        public static decimal _nBarcodeImportados = 13;
        public static decimal _nBarcodeAcessos = 6;
        public static string _strUtilizador = "";
        public static string _strPassword = "";
        public static bool _bArmDown = false;
        public static DateTime _dtArmDownInicio = new DateTime(1900,1,1,0,0,0);
        public static DateTime _dtArmDownFim = new DateTime(1900, 1, 1, 0, 0, 0);

        public static void WriteErrorLog(string strText)
        {
            // Invoke runs the update on the list box's UI thread and waits for it, which lets
            // controller and listener threads log. Selecting the last item keeps the newest line
            // in view.
            lboxEventos.Invoke(new MethodInvoker(delegate()
                {
                    lboxEventos.Items.Add(strText);
                    lboxEventos.SelectedIndex = lboxEventos.Items.Count - 1;
                }));
            string strLogFile = "C:\\SmartValidatorServer.log";
            // The file is reopened in append mode for each line, and any failure while writing it
            // is swallowed.
            try
            {
                StreamWriter sw = new StreamWriter(strLogFile, true);
                sw.WriteLine(DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToLongTimeString() + " : " + strText);
                sw.Flush();
                sw.Close();
            }
            catch
            {
            }
        }

        public static void LoadTables()
        {
            // Only the Ticket software type loads anything; other types leave the tables as they
            // are. All five loads share one open connection and run in the order shown.
            switch (_TipoSoftware)
            {
                case TiposSoftware.Ticket:
                    using (SqlConnection cnn = new SqlConnection(AValidatorObjects.strConnectionString))
                    {
                        cnn.Open();
                        ADataBaseTicket.LoadAutorizados(cnn);
                        ADataBaseTicket.LoadClientes(cnn);
                        ADataBaseTicket.LoadPerfisAcesso(cnn);
                        ADataBaseTicket.LoadTiposTituloDiasSemana(cnn);
                        ADataBaseTicket.LoadTitulos(cnn);
                        cnn.Close();
                    }
                    break;
                default:
                    break;
            }
        }

        public static SqlConnection SetConnection()
        {
            SqlConnection cnn=null;
            string strServer = "(local)\\SELTALIA", strUser = "sa", strPassword = "", strDatabase = "";
            int nWindowsAutentication = 0;

            //Tenta correr a leitura da base de dados
            RegistryKey localKey;

            try
            {
                // A registry access error is shown to the user and ends with null. A missing key
                // is not an error and leaves the defaults in place.
                localKey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\SmartTicket\\SQL\\");
            }
            catch (Exception oEx)
            {
                MessageBox.Show(oEx.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return null;
            }

            //Caso a chave exista assume os valores
            if (localKey != null)
            {
                strServer = localKey.GetValue("Server", "(local)\\SELTALIA").ToString();
                strUser = localKey.GetValue("User", "sa").ToString();
                // When no Password value is stored, the default is an empty string encrypted with
                // the same parameters, so decrypting it yields an empty password. A stored value
                // must be Base64 text produced by AEncript.Encrypt with these same parameters.
                strPassword = AEncript.Decrypt(localKey.GetValue("Password", AEncript.Encrypt("", "<passphrase>", "<salt-value>", "SHA1", 2, "<init-vector-16>", 256)).ToString(), "<passphrase>", "<salt-value>", "SHA1", 2, "<init-vector-16>", 256);
                strDatabase = localKey.GetValue("Database", "").ToString();
                // Any stored value other than 1 keeps SQL authentication.
                nWindowsAutentication = Convert.ToInt32(localKey.GetValue("WindowsAutentication", 0));
                localKey.Close();
            }

            //Alterar a connection string com os valores assumidos
            strConnectionString = "Server=" + strServer + ";user id=" + strUser + ";Password=" + strPassword + ";Database=" + strDatabase + ";Persist Security Info=False;Connection Timeout=10;MultipleActiveResultSets=true;";

            // Integrated security replaces the whole string, so the stored user and password are
            // not used in that case.
            if (nWindowsAutentication == 1)
                strConnectionString = "Data Source=" + strServer + ";Initial Catalog=" + strDatabase + ";Integrated Security=SSPI;MultipleActiveResultSets=true;"; 

            try
            {
                cnn = new SqlConnection();
            }
            catch (Exception oEx)
            {
                MessageBox.Show(oEx.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return null;
            }
            cnn.ConnectionString = strConnectionString;
            try
            {
                // With no database name the connection is returned unopened. Otherwise a failure
                // to open is shown and null is returned, so callers must handle both null and a
                // closed connection.
                if (strDatabase != "")
                    cnn.Open();
            }
            catch (Exception oEx)
            {
                MessageBox.Show(oEx.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return null;
            }

            return cnn;
        }


    }
}
