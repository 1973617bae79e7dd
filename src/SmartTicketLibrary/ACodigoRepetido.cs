/*
 * Keeps a code string in the shared list AValidatorObjects._arCodigosRepetidos for a set number of
 * seconds, then removes it when a one-shot timer fires. Every access to that list locks on the
 * list itself with Monitor, waiting at most one second. AProcessarTicket only carries public
 * fields and has no logic of its own.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Threading;
namespace SmartTicketLibrary
{
    public class ACodigoRepetido : IDisposable
    {
        private System.Threading.Timer _temporizador;
        private bool disposed = false;

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
        private void Dispose(bool disposing)
        {
            if (!disposed)
                disposed = true;
        }
        ~ACodigoRepetido()
        {
            this.Dispose(false);
        }

        public ACodigoRepetido() { }

        /// <summary>
        /// If the lock is not taken within one second, the constructor returns without adding the
        /// code and without starting a timer. dCiclo is in seconds: 2.5 gives a due time of 2500
        /// ms, and a period of -1 makes the timer fire only once.
        /// </summary>
        public ACodigoRepetido(string strData, decimal dCiclo)
        {
            ArrayList _objLock = AValidatorObjects._arCodigosRepetidos;
            if (!Monitor.TryEnter(_objLock, TimeSpan.FromSeconds(1)))
            {
                this.Dispose();
                return;
            }
            try
            {
                AValidatorObjects._arCodigosRepetidos.Add(strData);
            }
            finally
            {
                Monitor.Exit(_objLock);
                // Because this runs in finally, the timer starts even if Add throws.
                this._temporizador = new System.Threading.Timer(new TimerCallback(temporizadorCodigoRepetido_Tick), strData, Convert.ToInt32(1000 * dCiclo), -1);
            }
        }

        /// <summary>
        /// On a lock timeout the callback reschedules itself with a due time of 0, so it retries at
        /// once until it gets the lock. ArrayList.Remove drops only the first match, so if the same
        /// code was added twice, each instance's timer removes one copy.
        /// </summary>
        private void temporizadorCodigoRepetido_Tick(object state)
        {
            if (this._temporizador != null)
                this._temporizador.Dispose();
            this._temporizador = null;

            ArrayList _objLock = AValidatorObjects._arCodigosRepetidos;
            if (!Monitor.TryEnter(_objLock, TimeSpan.FromSeconds(1)))
            {
                this._temporizador = new System.Threading.Timer(new TimerCallback(this.temporizadorCodigoRepetido_Tick), state, 0, 0);
                return;
            }
            try
            {
                if (AValidatorObjects._arCodigosRepetidos.Contains(state.ToString()))
                    AValidatorObjects._arCodigosRepetidos.Remove(state.ToString());
            }
            finally
            {
                Monitor.Exit(_objLock);
                this.Dispose();
            }
        }

    }

    public class AProcessarTicket
    {
        public int? nIDUtilizador;
        public string strCodigo;
        public DateTime dtMarcacao;
        public bool bNaoRegistarPassagem;
        public object nIDFuncionario;
        public object nIDCliente;
        public object nIDSocio;
        public string strNome;
        public int nIDEntidade;
        public bool bAtivar2Reles;
        public bool bSoPermitirEntradas;
        public bool bNaoAntipassback;

        public DataRow rowTicket;
        public bool bValido;
        public string strMensagem;
        public bool bSentidoSaida;
        public MemoryStream obFoto;
    }
}
