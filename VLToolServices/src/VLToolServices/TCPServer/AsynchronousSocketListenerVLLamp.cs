using System.Threading;
using VLToolServices.Classes_Statiques_Générales;
using VLToolServices.Threads;

namespace VLToolServices.TCPServer
{
    /// <summary>
    /// Serveur TCP de la lampe : chaque message est un statut, traité par ThreadVLLamp.
    /// </summary>
    public static class AsynchronousSocketListenerVLLamp
    {
        public static void StartListening()
        {
            SocketListener.Listen(Variables.PortVLLamp, content =>
            {
                ThreadVLLamp.StartThread(content);
                // On attend la fin du traitement pour renvoyer sa réponse
                while (ThreadVLLamp.threadDemarrer)
                    Thread.Sleep(10);
                return ThreadVLLamp.answerThread;
            });
        }
    }
}
