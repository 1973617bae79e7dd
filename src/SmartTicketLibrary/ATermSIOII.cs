/*
 * Drives networked door controllers through the WG3000_COMM library. Each instance holds one
 * controller's name, address, port text and serial number, and each instance method builds a
 * controller object for a single request (set the clock, push relay mode and delay, pulse a relay,
 * read relay mode or door contact), logs the outcome through AValidatorObjects.WriteErrorLog and
 * disposes it. Static members work across controllers: SearchDevices and SetConfiguration handle
 * discovery and addressing, while OnStartListener builds the shared watching service,
 * Watching_EventHandler filters its messages and OnStopListener shuts it down. Only swipe records
 * with reason 6 from registered controllers reach ReceivedValueEnteredEvent.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using WG3000_COMM.Core;

namespace SmartTicketLibrary
{
    /// <summary>
    /// Only the constructor assigns the four private fields; the instance methods and
    /// OnStartListener read them.
    /// </summary>
    public class ATermSIOII
    {
        private string _strNome = "";
        private string _strEndereco = "";
        private string _strSN = "";
        private string _strPorta = "";
        /// <summary>
        /// Shared by all instances and replaced on each OnStartListener call; Watching_EventHandler
        /// reads its WatchingController dictionary to decide which controllers' records to pass on.
        /// </summary>
        public static wgWatchingService watching;

        /// <summary>
        /// ReceivedValueEnteredEvent
        /// </summary> 
        public static event ReceivedValueEventHandler ReceivedValueEnteredEvent;

        /// <summary>
        /// strPorta is kept as text and parsed on each call after "TCP" is removed, so a value such
        /// as "TCP60000" becomes port 60000. strSN must parse as a 32-bit integer, or
        /// Convert.ToInt32 throws when the controller object is built.
        /// </summary>
        public ATermSIOII(string strNome, string strEndereco, string strPorta, string strSN)
        {
            _strNome = strNome;
            _strPorta = strPorta;
            _strEndereco = strEndereco;
            _strSN = strSN;
        }

        // Sincronizar data hora
        public void SetTime(DateTime dtFusoHorario)
        {
            // This class keeps no controller object between calls; each method sets serial, IP and
            // port on a new one and disposes it at the end.
            wgMjController mjController = new wgMjController();
            mjController.ControllerSN = Convert.ToInt32(_strSN);
            mjController.IP = _strEndereco;
            mjController.PORT = Convert.ToInt32(_strPorta.Replace("TCP", ""));
            // A positive return from the library counts as success here and in the other methods;
            // zero or negative is only logged, never thrown.
            if (mjController.AdjustTimeIP(dtFusoHorario) > 0)
            {
                AValidatorObjects.WriteErrorLog("Relógio do terminal " + _strNome + " acertado com sucesso!");
            }
            else
            {
                AValidatorObjects.WriteErrorLog("Erro ao acertar relógio do terminal " + _strNome + "!");
            }
            mjController.Dispose();
        }

        public void SendConfiguration(int nRele, ControlMode obControlMode, int nTimeDelay)
        {
            wgMjController mjController = new wgMjController();
            mjController.ControllerSN = Convert.ToInt32(_strSN);
            mjController.IP = _strEndereco;
            mjController.PORT = Convert.ToInt32(_strPorta.Replace("TCP", ""));
            wgMjControllerConfigure wgConfigure = new wgMjControllerConfigure();
            // The enum value is sent as its raw number, so for example ControlMode.Online goes out
            // as door-control code 3.
            wgConfigure.DoorControlSet(nRele, (Int16)obControlMode);
            wgConfigure.DoorDelaySet(nRele, nTimeDelay);
            // A failed update is only logged; the method still uploads the time segments and then
            // writes the "configurado" line whatever either call returned.
            if (mjController.UpdateConfigureIP(wgConfigure) <= 0)
                AValidatorObjects.WriteErrorLog("Erro ao configurar terminal " + _strNome + "!");

            // A newly constructed segment list is uploaded as built, with nothing added to it
            // here.
            wgMjControllerTimeSegList tsList = new wgMjControllerTimeSegList();
            mjController.UpdateControlTimeSegListIP(tsList.ToByte());
            AValidatorObjects.WriteErrorLog("Terminal " + _strNome + " configurado!");
            mjController.Dispose();
        }

        public bool OpenRelay(int nRele)
        {
            wgMjController mjController = new wgMjController();
            mjController.ControllerSN = Convert.ToInt32(_strSN);
            mjController.IP = _strEndereco;
            mjController.PORT = Convert.ToInt32(_strPorta.Replace("TCP", ""));
            
            // The relay number goes straight to the library with no range check.
            bool bOpenned = mjController.RemoteOpenDoorIP(nRele) > 0;
            
            if (bOpenned)
                AValidatorObjects.WriteErrorLog("Relé " + nRele + " ativado no terminal " + _strNome + "!");
            else
                AValidatorObjects.WriteErrorLog("Erro ao ligar o relé " + nRele + " no terminal " + _strNome + "!");
            mjController.Dispose(); mjController = null;
            return bOpenned;
        }

        /// <summary>
        /// Returns true only when the relay's configured mode reads 1, the value of
        /// ControlMode.Open. Modes 0, 2 and 3, any other code, or a failed configuration read all
        /// return false, even though mode 3 is logged as online.
        /// </summary>
        public bool CheckRelay(int nRele)
        {
            wgMjController mjController = new wgMjController();
            mjController.ControllerSN = Convert.ToInt32(_strSN);
            mjController.IP = _strEndereco;
            mjController.PORT = Convert.ToInt32(_strPorta.Replace("TCP", ""));
            wgMjControllerConfigure wgConfigure = new wgMjControllerConfigure();
            bool bOnline = false;
            if (mjController.GetConfigureIP(ref wgConfigure) > 0)
            {
                switch (wgConfigure.DoorControlGet(nRele))
                {
                    case 0:
                        AValidatorObjects.WriteErrorLog("Relé " + nRele + " não controlado no terminal " + _strNome + "!");
                        break;
                    case 1:
                        AValidatorObjects.WriteErrorLog("Relé " + nRele + " aberto no terminal " + _strNome + "!");
                        bOnline = true;
                        break;
                    case 2:
                        AValidatorObjects.WriteErrorLog("Relé " + nRele + " fechado no terminal " + _strNome + "!");
                        break;
                    case 3:
                        AValidatorObjects.WriteErrorLog("Relé " + nRele + " online no terminal " + _strNome + "!");
                        break;

                }
            }
            mjController.Dispose(); mjController = null;
            return bOnline;
        }

        public void SetRelay(int nRele, ControlMode mode)
        {
            wgMjController mjController = new wgMjController();
            mjController.ControllerSN = Convert.ToInt32(_strSN);
            mjController.IP = _strEndereco;
            mjController.PORT = Convert.ToInt32(_strPorta.Replace("TCP", ""));
            // Only the door-control mode for nRele is set on this newly built configuration before
            // it is sent; no delay is set here, unlike SendConfiguration.
            wgMjControllerConfigure wgConfigure = new wgMjControllerConfigure();
            wgConfigure.DoorControlSet(nRele, (Int16)mode);
            AValidatorObjects.WriteErrorLog("Alterar o relé " + nRele + " para " + mode.ToString() + " no terminal " + _strNome + "!");
            if (mjController.UpdateConfigureIP(wgConfigure) > 0)
            {
                AValidatorObjects.WriteErrorLog("Relé alterado com sucesso no terminal " + _strNome + "!");
            }
            else
                AValidatorObjects.WriteErrorLog("Erro ao alterar relé no terminal " + _strNome + "!");
            mjController.Dispose(); mjController = null;
        }

        /// <summary>
        /// Reads the controller's run information and reports whether door 1 to 4 is open; a failed
        /// read gives false.
        /// </summary>
        public bool CheckDoorContactState(int nRele)
        {
            wgMjController mjController = new wgMjController();
            mjController.ControllerSN = Convert.ToInt32(_strSN);
            mjController.IP = _strEndereco;
            mjController.PORT = Convert.ToInt32(_strPorta.Replace("TCP", ""));
            bool bOnline = false;
            if (mjController.GetMjControllerRunInformationIP() > 0)
            {
                // Only the numbers 1 to 4 are mapped; for example, nRele 5 leaves the result
                // false.
                switch (nRele)
                {
                    case 1:
                        bOnline = mjController.RunInfo.IsOpen(1);
                        break;
                    case 2:
                        bOnline = mjController.RunInfo.IsOpen(2);
                        break;
                    case 3:
                        bOnline = mjController.RunInfo.IsOpen(3);
                        break;
                    case 4:
                        bOnline = mjController.RunInfo.IsOpen(4);
                        break;
                }
            }
            mjController.Dispose(); mjController = null;
            return bOnline;
        }

        // Pesquisar
        public static List<NetworkConfiguration> SearchDevices()
        {
            // When nothing answers the search, the empty list is returned.
            List<NetworkConfiguration> results = new List<NetworkConfiguration>();
            ArrayList searchResults = new ArrayList();
            // The controller object is needed only for the search call and is disposed before the
            // results are read.
            using (wgMjController mjController = new wgMjController())
            {
                mjController.SearchControlers(ref searchResults);
            }
            if (searchResults != null)
            {
                for (int i = 0; i < searchResults.Count; ++i)
                {
                    // Each result is cast to wgMjControllerConfigure and its numeric fields are
                    // turned into strings, the form that SetConfiguration later passes back to
                    // NetIPConfigure.
                    wgMjControllerConfigure wgConfigure = (wgMjControllerConfigure)searchResults[i];
                    NetworkConfiguration net = new NetworkConfiguration();
                    net.strSerialNumber = wgConfigure.controllerSN.ToString();
                    net.strIPAddress = wgConfigure.ip.ToString();
                    net.strMask = wgConfigure.mask.ToString();
                    net.strGateway = wgConfigure.gateway.ToString();
                    net.strPort = wgConfigure.port.ToString();
                    net.strMac = wgConfigure.MACAddr;
                    net.strIpServer = wgConfigure.pcIPAddr;
                    results.Add(net);
                }
            }
            return results;
        }

        //Clases
        public class NetworkConfiguration
        {
            #region strMac
            public string strMac
            {
                get;
                set;
            }
            #endregion
            #region strIPAddress
            public string strIPAddress
            {
                get;
                set;
            }
            #endregion
            #region strMask
            public string strMask
            {
                get;
                set;
            }
            #endregion
            #region strGateway
            public string strGateway
            {
                get;
                set;
            }
            #endregion
            #region strPort
            public string strPort
            {
                get;
                set;
            }
            #endregion
            #region strSerialNumber
            public string strSerialNumber
            {
                get;
                set;
            }
            #endregion
            #region strIpServer
            /// <summary>
            /// Filled from the configure object's pcIPAddr and passed last to NetIPConfigure.
            /// </summary>
            public string strIpServer
            {
                get;
                set;
            }
            #endregion
        }

        /// <summary>
        /// Sends the settings in net to the controller identified by its serial number and MAC. The
        /// wait cursor is shown during the call, and every value is passed as a string in the order
        /// serial, MAC, IP, mask, gateway, port, server IP.
        /// </summary>
        public static void SetConfiguration(NetworkConfiguration net)
        {
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
            using (wgMjController mjController = new wgMjController())
            {
                mjController.NetIPConfigure(net.strSerialNumber, net.strMac, net.strIPAddress, net.strMask, net.strGateway, net.strPort, net.strIpServer);
            }
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
        }

        /// <summary>
        /// Must run before any swipe can be forwarded. It replaces the shared watching service,
        /// attaches Watching_EventHandler and registers one controller per distinct serial number.
        /// Terminals that share a serial keep the first one's address and port, so two entries with
        /// serial 123 give one key. With no terminals WatchingController is set to null, and the
        /// handler then drops every record.
        /// </summary>
        public static void OnStartListener(List<ATermSIOII> lTerminais)
        {
            ATermSIOII.watching = new wgWatchingService();
            // The handler is attached before the controller dictionary is assigned.
            ATermSIOII.watching.EventHandler += new OnEventHandler(Watching_EventHandler);

            Dictionary<int, wgMjController> wgDic = new Dictionary<int, wgMjController>();
            foreach (ATermSIOII obTermSIOII in lTerminais)
            {
                if (!wgDic.ContainsKey(Convert.ToInt32(obTermSIOII._strSN)))
                {
                    wgMjController mjController = new wgMjController();
                    mjController.ControllerSN = Convert.ToInt32(obTermSIOII._strSN);
                    mjController.IP = obTermSIOII._strEndereco;
                    mjController.PORT = Convert.ToInt32(obTermSIOII._strPorta.Replace("TCP", ""));
                    wgDic.Add(mjController.ControllerSN, mjController);
                }
            }

            if (wgDic.Count > 0)
                ATermSIOII.watching.WatchingController = wgDic;
            else
                ATermSIOII.watching.WatchingController = null;
        }

        /// <summary>
        /// Detaches the controllers, then stops and disposes the service; the static field itself
        /// is not cleared.
        /// </summary>
        public static void OnStopListener()
        {
            if (ATermSIOII.watching != null)
            {
                ATermSIOII.watching.WatchingController = null;
                ATermSIOII.watching.StopWatch();
                ATermSIOII.watching.Dispose();
            }
        }

        private static void Watching_EventHandler(string message)
        {
            // The raw message is parsed into a swipe record; a ControllerSN of zero or less is
            // treated as no record and ignored.
            wgMjControllerSwipeRecord record = new wgMjControllerSwipeRecord(message);
            if (record.ControllerSN > 0)
            {
                try
                {
                    // Records from controllers not registered in OnStartListener are dropped. When
                    // WatchingController is null the lookup throws, and the catch drops the record
                    // as well.
                    if (ATermSIOII.watching.WatchingController.ContainsKey(
                        (Int32)record.ControllerSN) == false)
                    {
                        return;
                    }
                }
                catch (Exception)
                {
                    return;
                }
                // Only reason code 6 is forwarded; every other reason is ignored. The event is
                // raised with a null sender and no null check, so a handler must be attached to
                // ReceivedValueEnteredEvent before such records arrive.
                switch (record.ReasonNo)
                {
                    case 6:
                        ReceivedValueEventArgs args = new ReceivedValueEventArgs();
                        args.obRecord = record;
                        ReceivedValueEnteredEvent(null, args);
                        break;
                }
            }
        }

        /// <summary>
        /// Cast to Int16 in SendConfiguration and SetRelay, and matched as raw codes 0 to 3 in
        /// CheckRelay.
        /// </summary>
        public enum ControlMode
        {
            NoControlled = 0,
            Open = 1,
            Closed = 2,
            Online = 3
        }

        /// <summary>
        /// Signature of ReceivedValueEnteredEvent; Watching_EventHandler raises it with a null
        /// sender.
        /// </summary>
        public delegate void ReceivedValueEventHandler(object sender, ReceivedValueEventArgs e);
        public class ReceivedValueEventArgs : EventArgs
        {
            /// <summary>
            /// The parsed swipe record, passed on unchanged.
            /// </summary>
            public wgMjControllerSwipeRecord obRecord;
        }
    }
}
