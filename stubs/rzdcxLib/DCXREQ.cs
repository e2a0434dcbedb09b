// Stand-in for RZDCX (rzdcxLib): the network requests (C-ECHO, C-STORE, C-FIND) of DCXREQ, through stubs/Dicom's client.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Dicom;
using Dicom.Network;

namespace rzdcxLib
{
    /// <summary>Each request runs one association and blocks until it ends; any failure throws COMException.</summary>
    public class DCXREQ
    {
        private const int TimeoutMs = 5000;

        private static void Run(DicomRequest request, string callingAe, string calledAe, string host, ushort port)
        {
            try
            {
                var client = new DicomClient();
                client.AddRequest(request);
                client.SendAsync(host, port, false, callingAe, calledAe, TimeoutMs).GetAwaiter().GetResult();
            }
            catch (Exception ex)
            {
                throw DCXOBJ.Fail(ex);
            }
        }

        public void Echo(string callingAe, string calledAe, string host, ushort port)
        {
            DicomStatus status = null;
            var rq = new DicomCEchoRequest();
            rq.OnResponseReceived += (req, rsp) => status = rsp.Status;
            Run(rq, callingAe, calledAe, host, port);
            if (status == null || status != DicomStatus.Success)
                throw new COMException("C-ECHO failed: " + (status == null ? "no response" : status.ToString()));
        }

        /// <summary>Sends the ';' list of files in one association; succeeded and failed list the files by their C-STORE status.</summary>
        public void Send(string callingAe, string calledAe, string host, ushort port, string files, out string succeeded, out string failed)
        {
            var ok = new List<string>();
            var bad = new List<string>();
            var client = new DicomClient();
            int queued = 0;
            foreach (string f in files.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string path = f.Trim();
                DicomCStoreRequest rq;
                try
                {
                    rq = new DicomCStoreRequest(DicomFile.Open(path, FileReadOption.ReadAll));
                }
                catch (Exception)
                {
                    bad.Add(path);
                    continue;
                }
                rq.OnResponseReceived += (req, rsp) => (rsp.Status == DicomStatus.Success ? ok : bad).Add(path);
                client.AddRequest(rq);
                queued++;
            }
            if (queued > 0)
            {
                try
                {
                    client.SendAsync(host, port, false, callingAe, calledAe, TimeoutMs).GetAwaiter().GetResult();
                }
                catch (Exception ex)
                {
                    throw DCXOBJ.Fail(ex);
                }
            }
            succeeded = string.Join(";", ok);
            failed = string.Join(";", bad);
        }

        /// <summary>C-FIND of the query under the given SOP class; each matching answer becomes one object of the iterator.</summary>
        public DCXOBJIterator Query(string callingAe, string calledAe, string host, ushort port, string sopClassUid, DCXOBJ query)
        {
            var result = new DCXOBJIterator();
            var rq = new DicomCFindRequest(new DicomUID(sopClassUid, "", DicomUidType.SOPClass), DicomQueryRetrieveLevel.NotApplicable)
            {
                Dataset = query.m_ds
            };
            DicomStatus last = null;
            rq.OnResponseReceived += (req, rsp) =>
            {
                last = rsp.Status;
                if (rsp.Status == DicomStatus.Pending && rsp.Dataset != null) result.Insert(new DCXOBJ(rsp.Dataset));
            };
            Run(rq, callingAe, calledAe, host, port);
            if (last == null || (last != DicomStatus.Success && last != DicomStatus.Pending))
                throw new COMException("C-FIND failed: " + (last == null ? "no response" : last.ToString()));
            return result;
        }
    }

    public class DCXREQClass : DCXREQ
    {
    }
}
