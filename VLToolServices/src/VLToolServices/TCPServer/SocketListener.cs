/*
 * Runs a blocking TCP server on one port. Clients are accepted one at a time and their UTF-8 text
 * is read up to the <EOF> marker. The callback's answer to the text before the marker is sent
 * back, then the connection is closed. An error with one client is logged and serving goes on; an
 * error in listening is logged and ends the method.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using VLToolServices.Classes_Statiques_Générales;

namespace VLToolServices.TCPServer
{
    /// <summary>
    /// Écoute sur un port de toutes les adresses locales et sert les clients l'un après l'autre :
    /// lit jusqu'à "&lt;EOF&gt;", envoie la réponse calculée sur le texte reçu et ferme la connexion.
    /// Ne retourne que si l'écoute échoue.
    /// </summary>
    internal static class SocketListener
    {
        public static void Listen(int port, Func<string, string> answer)
        {
            TcpListener listener = new TcpListener(IPAddress.Any, port);
            try
            {
                listener.Start();
                Log.WriteToTrace("Écoute sur le port " + port);
                while (true)
                {
                    using (Socket handler = listener.AcceptSocket())
                    {
                        try
                        {
                            string content = "";
                            byte[] buffer = new byte[1024];
                            int read, end;
                            // The marker is searched for before each Receive, so reading stops
                            // once it has arrived; Receive returning 0 means the client closed.
                            // For "abc<EOF>", end is 3 and the callback gets "abc".
                            while ((end = content.IndexOf("<EOF>")) < 0 && (read = handler.Receive(buffer)) > 0)
                                content += Encoding.UTF8.GetString(buffer, 0, read);
                            // A client that closes without the marker gets no answer, and the
                            // using block still closes its socket.
                            if (end < 0)
                                continue;
                            Log.WriteToTrace("Reçu sur le port " + port + " : " + content);
                            // Text after the marker is dropped.
                            handler.Send(Encoding.UTF8.GetBytes(answer(content.Substring(0, end))));
                            handler.Shutdown(SocketShutdown.Both);
                        }
                        catch (Exception ex)
                        {
                            Log.WriteToLog("Erreur avec un client sur le port " + port, ex.ToString());
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Reached when Start or AcceptSocket throws, for example when the port is already
                // bound.
                Log.WriteToLog("Erreur lors de l'écoute sur le port " + port, ex.ToString());
            }
            finally
            {
                listener.Stop();
            }
        }
    }
}
