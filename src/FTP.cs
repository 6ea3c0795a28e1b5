using System;
using System.IO;
using System.Net;
using UnityEngine;

/// <summary>
/// Downloads a file or reads its size over FTP with fixed credentials; failures are only logged.
/// </summary>
public class FTP
{
    string host, user, pass;
    FtpWebRequest ftpRequest = null;
    FtpWebResponse ftpResponse = null;
    Stream ftpStream = null;
    int bufferSize = 2048;

    /* Construct Object */
    public FTP(string hostIP, string userName, string password)
    {
        host = hostIP;
        user = userName;
        pass = password;
    }
    /* Download File */
    public void Download(string remoteFile, string localFile)
    {
        // Any failure is logged and the method returns normally, so callers cannot tell a failed
        // download from a good one.
        try
        {
            /* Create an FTP Request */
            ftpRequest = (FtpWebRequest)FtpWebRequest.Create(host + remoteFile);
            /* Log in to the FTP Server with the User Name and Password Provided */
            ftpRequest.Credentials = new NetworkCredential(user, pass);
            /* When in doubt, use these options */
            ftpRequest.UseBinary = true;
            ftpRequest.UsePassive = true;
            ftpRequest.KeepAlive = true;
            /* Specify the Type of FTP Request */
            ftpRequest.Method = WebRequestMethods.Ftp.DownloadFile;
            /* Establish Return Communication with the FTP Server */
            ftpResponse = (FtpWebResponse)ftpRequest.GetResponse();
            /* Get the FTP Server's Response Stream */
            ftpStream = ftpResponse.GetResponseStream();
            /* Open a File Stream to Write the Downloaded File */
            FileStream localFileStream = new FileStream(localFile, FileMode.Create);
            /* Buffer for the Downloaded Data */
            byte[] byteBuffer = new byte[bufferSize];
            // A read of 0 bytes means end of stream; an empty remote file yields an empty local
            // file.
            int bytesRead = ftpStream.Read(byteBuffer, 0, bufferSize);
            /* Download the File by Writing the Buffered Data Until the Transfer is Complete */
            try
            {
                // A failure mid-transfer leaves a partial local file, since the stream is still
                // closed normally below.
                while (bytesRead > 0)
                {
                    localFileStream.Write(byteBuffer, 0, bytesRead);
                    bytesRead = ftpStream.Read(byteBuffer, 0, bufferSize);
                }
            }
            catch (Exception ex) { Debug.Log(ex); }
            /* Resource Cleanup */
            localFileStream.Close();
            ftpStream.Close();
            ftpResponse.Close();
            // Only the request is cleared; the response and stream fields still hold closed
            // objects until the next call.
            ftpRequest = null;
        }
        catch (Exception ex) { Debug.Log(ex); }
        return;
    }
    /// <summary>
    /// Returns 0 on failure, which cannot be told apart from a remote file of zero bytes.
    /// </summary>
    public long GetLenght(string remoteFile)
    {
        try
        {
            FtpWebRequest ftpRequest = (FtpWebRequest)WebRequest.Create(host + remoteFile);
            ftpRequest.Credentials = new NetworkCredential(user, pass);
            ftpRequest.UseBinary = true;
            ftpRequest.UsePassive = true;
            ftpRequest.KeepAlive = true;
            ftpRequest.Method = WebRequestMethods.Ftp.GetFileSize;
            FtpWebResponse response = (FtpWebResponse)ftpRequest.GetResponse();
            long len = response.ContentLength;
            response.Close();
            return len;
        } catch (Exception ex) { Debug.Log(ex); }
        return 0;
    }
}
