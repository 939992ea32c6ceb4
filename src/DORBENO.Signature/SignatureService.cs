/*
 * Signs every stored PDF of the requested work items with a key the caller uploads, stamps signer
 * details and a QR code on the last page, then forwards the signed items to a next state.
 * SignWorkItemList drives the flow per document through SignPdf, which loads the key via LoadKey,
 * makes a detached CAdES signature, verifies it to read signer and time data, and embeds a PDF
 * signature whose hash callback signs again with the same key. The EUSignCP context, the loaded
 * private key handle and the CA list are instance fields shared by all calls. Initialize sets them
 * up once, and ReadPrivateKey replaces the key on each load.
 */
using EUSignCP;
using FluentValidation;
using DORBENO.Core.DTO;
using DORBENO.Core.Exceptions;
using DORBENO.Core.Models;
using DORBENO.Core.Models.Configuration;
using DORBENO.Core.Models.Request;
using DORBENO.Core.Services;
using DORBENO.DatabaseAccess.Interfaces;
using DORBENO.DatabaseAccess.FenvozoDataModels;
using Serilog;
using Syncfusion.Drawing;
using Syncfusion.Pdf;
using Syncfusion.Pdf.Barcode;
using Syncfusion.Pdf.Graphics;
using Syncfusion.Pdf.Interactive;
using Syncfusion.Pdf.Parsing;
using Syncfusion.Pdf.Security;
using System.Diagnostics;
using System.Runtime.Serialization.Json;
using static EUSignCP.IEUSignCP;

namespace DORBENO.Signature
{
    /// <summary>
    /// Instances hold native library handles in fields, so one instance keeps one loaded key at a
    /// time, and every call on the same instance uses the same handles.
    /// </summary>
    public class SignatureService : ISignatureService
    {
        private IDocumentRepository _documentRepository;
        private IWorkItemReferenceRepository _workItemReferenceRepository;
        private IButtonRepository _buttonRepository;
        private ILogger _logger;
        private IValidator<SignWorkitemListRequest> _signWorkitemListRequestValidator;
        public SignatureService(IDocumentRepository documentRepository, IWorkItemReferenceRepository workItemReferenceRepository, IButtonRepository buttonRepository,ILogger logger, IValidator<SignWorkitemListRequest> signWorkitemListRequestValidator)
        {
            this._documentRepository = documentRepository;
            this._workItemReferenceRepository = workItemReferenceRepository;
            this._buttonRepository = buttonRepository;
            this._logger = logger;
            this._signWorkitemListRequestValidator = signWorkitemListRequestValidator;
        }
        /// <summary>
        /// Validates the request first, then signs all documents of each referenced work item in
        /// memory; UpdateRange and forwarding happen only after the loop, so an exception on any
        /// item (a lock conflict, key loading or signing) stops the call before any change is
        /// queued by it. The response lists signed and skipped reference ids.
        /// </summary>
        public async Task<CodeResponse<SignatureResponseDTO>> SignWorkItemList(SignWorkitemListRequest signRequest, string userName)
        {
            await _signWorkitemListRequestValidator.ValidateAndThrowAsync(signRequest);
            // Builds the key file bytes by casting each FileBytes element to byte; these same
            // bytes are reloaded for every document.
            var jksKeyBytes = signRequest.FileBytes.Select(b => (byte)b).ToArray();
            List<Atdocument> signedDocuments = new();
            List<AtworkItemReference> signedWorkItems = new();

            SignatureResponseDTO response = new();
            foreach (var workitemRefId in signRequest.WorkItemIds)
            {
                // Знаходження WorkItemReference
                var workItemReference = await _workItemReferenceRepository
                    .FindAsync(wReference => wReference.WorkItemReferenceId == workitemRefId, wRef => wRef.WorkItem, wRef => wRef.Queue);
                // A lock held by another user aborts the whole request with an exception, not just
                // this item; an empty LockedBy or the caller's own lock lets signing go on.
                if (!string.IsNullOrEmpty(workItemReference.WorkItem.LockedBy) && workItemReference.WorkItem.LockedBy != userName)
                {
                    _logger.Error("User {UserName} is not allowed to sign documents for WorkItemId {WorkItemId} because it is locked",
                        userName, workItemReference.WorkItemId);
                    throw new InvalidOperationException($"User {userName} is not allowed to sign documents for WorkItemId {workItemReference.WorkItemId} because it is locked");

                }
                // Знаходження всіх документів для WorkItem
                var documents = await _documentRepository.ListAsync(doc =>
                    doc.WorkItemId == workItemReference.WorkItemId);

                // Items without documents are reported as skipped and are neither signed nor
                // forwarded.
                if (documents.Count == 0)
                {
                    _logger.Error("No documents found for WorkItemId {WorkItemId}", workItemReference.WorkItemId);
                    response.SkippedWorkItems.Add(workItemReference.WorkItemReferenceId);
                    continue;
                }
                // Each document is signed on its own; SignPdf loads the key again on every call.
                foreach (var doc in documents)
                {
                    // Формування підпису для документу
                    var signedDocumentBytes = SignPdf(doc.Document, jksKeyBytes, signRequest.Password, signRequest.issuer);

                    // Оновлення документу на його одразу підписану версію
                    doc.Document = signedDocumentBytes;
                    // Appends the user to a comma-separated list; TrimStart removes the leading
                    // comma when SignedBy was empty or null, e.g. null gives ",u1" and then "u1".
                    doc.SignedBy = (doc.SignedBy + "," + userName).TrimStart(',');
                    signedDocuments.Add(doc);
                }
                signedWorkItems.Add(workItemReference);
                response.SignedWorkItems.Add(workItemReference.WorkItemReferenceId);
            }

            // Only documents of signed items are collected, so this list is empty whenever no item
            // was signed.
            _documentRepository.UpdateRange(signedDocuments);

            // With nothing signed, returns OK carrying only skipped ids, without forwarding or
            // SaveChangesAsync.
            if (signedWorkItems.Count == 0)
                return new CodeResponse<SignatureResponseDTO>(Core.Enums.ResponseCode.OK, string.Empty, response);

            // The next state is the name of the ButtonIndex 0 button in the first signed item's
            // queue, or "SignAction" when there is none; that one state is used for every signed
            // item, whatever its own queue.
            string newState = (await _buttonRepository.FindAsync(button => button.Queue == signedWorkItems.FirstOrDefault().Queue
                    && button.ButtonIndex == 0))?.ButtonName ?? "SignAction";

            await _workItemReferenceRepository
                .ForwardWorkItemListAsync(signedWorkItems, newState, userName);
            await _workItemReferenceRepository.SaveChangesAsync();


            return new CodeResponse<SignatureResponseDTO>(Core.Enums.ResponseCode.OK, string.Empty, response);
        }

        /// <summary>
        /// Native EUSignCP context handle; zero means Initialize has not finished.
        /// </summary>
        IntPtr context = IntPtr.Zero;
        /// <summary>
        /// Handle of the currently loaded private key; ReadPrivateKey frees and replaces it, and
        /// SignData refuses to sign while it is zero.
        /// </summary>
        IntPtr pkContext = IntPtr.Zero;
        /// <summary>
        /// CA settings read from the JSON file by Initialize; GetCA needs them loaded first.
        /// </summary>
        private CASettings[]? CAs = null;

        /// <summary>
        /// Configures the library once per instance: the guard returns when a context exists, and
        /// the context is created only as the last step, so if any earlier step throws the handle
        /// stays zero and the next call repeats the whole setup.
        /// </summary>
        void Initialize()
        {
            if (context != IntPtr.Zero)
                return;        

            IEUSignCP.SetThrowExceptions(true);

            IEUSignCP.SetUIMode(false);
            IEUSignCP.Initialize();
            IEUSignCP.SetRuntimeParameter("SaveSettings", 0);
            IEUSignCP.SetRuntimeParameter("SignType", EU_SIGN_TYPE_CADES_BES);
            IEUSignCP.SetUIMode(false);
            IEUSignCP.SetModeSettings(false);
            IEUSignCP.SetFileStoreSettings("", false, true, false, false, false, false, 3600);
            IEUSignCP.SetProxySettings(SignatureValues.PROXY_USE, SignatureValues.PROXY_USER != "", SignatureValues.PROXY_ADDRESS, SignatureValues.PROXY_PORT,
                SignatureValues.PROXY_USER, SignatureValues.PROXY_PASSWORD, true);
            IEUSignCP.SetOCSPSettings(true, true, SignatureValues.DEFAULT_OCSP_SERVER, "80");
            IEUSignCP.SetOCSPAccessInfoModeSettings(true);
            // For each CA, registers its OCSP access point address and port under every issuer CN
            // that CA lists.
            CAs = LoadCAs();
            for (int i = 0; i < CAs.Length; i++)
                foreach (string caIssuerCN in CAs[i].issuerCNs)
                    IEUSignCP.SetOCSPAccessInfoSettings(caIssuerCN, CAs[i].ocspAccessPointAddress, CAs[i].ocspAccessPointPort);
            IEUSignCP.SetTSPSettings(true, SignatureValues.DEFAULT_TSP_SERVER, "80");
            IEUSignCP.SetLDAPSettings(false, "", "", true, "", "");
            IEUSignCP.SetCMPSettings(false, "", "80", "");
            // Loads the CA certificate bundle into the library store; a missing file throws and
            // stops setup before the context is created.
            IEUSignCP.SaveCertificates(File.ReadAllBytes(SignatureValues.CA_CERTIFICATES_PATH));

            IEUSignCP.CtxCreate(out context);
        }
        /// <summary>
        /// Deserializes the CA array with DataContractJsonSerializer; FileMode.Open throws if the
        /// file does not exist.
        /// </summary>
        private CASettings[] LoadCAs()
        {
            DataContractJsonSerializer CAsSerializer =
                    new DataContractJsonSerializer(typeof(CASettings[]));
            using (FileStream fs = new FileStream(SignatureValues.CAS_JSON_PATH, FileMode.Open))
                return (CASettings[])CAsSerializer.ReadObject(fs);
        }
        /// <summary>
        /// Linear search returning the first CA whose issuerCNs contain an exact, case-sensitive
        /// match, or null when none does; CAs must already be loaded by Initialize.
        /// </summary>
        private CASettings GetCA(string caSubjectCN)
        {
            for (int i = 0; i < CAs.Length; i++)
                for (int j = 0; j < CAs[i].issuerCNs.Length; j++)
                    if (caSubjectCN == CAs[i].issuerCNs[j])
                        return CAs[i];
            return null;
        }
        /// <summary>
        /// Makes sure the library is set up, then loads the key together with the configured extra
        /// certificate files (none by default).
        /// </summary>
        public void LoadKey(byte[] jksBytes, string password, string caIssuerCN)
        {
            Initialize();
            ReadPrivateKey(jksBytes, password, SignatureValues.PK_CERTIFICATES_FILE_NAMES, caIssuerCN);


        }
        /// <summary>
        /// Writes the key to a temp file so keytool can read it, gathers certificates for the key
        /// from the listed files, the JKS store or the CA's CMP server, saves them in the library
        /// store, then reads the key into pkContext and fetches its signing and key-agreement
        /// certificates.
        /// </summary>
        private void ReadPrivateKey(byte[] pkFile, string password,
                      string[] certsFiles, string caIssuerCN)
        {
            List<byte[]> certs = new List<byte[]>();
            EU_CERT_OWNER_INFO ownerInfo;
            CASettings ca = null;
            IEUSignCP.EU_CERT_INFO_EX pkCertInfo;
            // A GUID name keeps files from different calls apart; the finally block deletes the
            // file whether loading succeeds or fails.
            string jksPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString() + ".jks");
            // 1. Ладу файл
            File.WriteAllBytes(jksPath, pkFile);

            try
            {
                // 2. Зібрати сертифікати, якщо треба
                if (certsFiles != null && certsFiles.Length > 0)
                {
                    for (int i = 0; i < certsFiles.Length; i++)
                    {
                        // Any configured certificate file that is missing aborts loading.
                        if (!File.Exists(certsFiles[i]))
                            throw new Exception("Відстуній файл з сертифікатом " + certsFiles[i]);
                        certs.Add(File.ReadAllBytes(certsFiles[i]));
                    }
                }
                // 3. Назва alias

                string alias = "";

                // Lists the keystore entries with keytool; the password is passed through the
                // environment variable named after -storepass:env rather than on the command line,
                // and a null password becomes an empty string.
                using var listProcess = Process.Start(new ProcessStartInfo
                {
                    FileName = "keytool",
                    ArgumentList = { "-list", "-keystore", jksPath, "-storepass:env", "DORBENO_STOREPASS" },
                    Environment = { ["DORBENO_STOREPASS"] = password ?? string.Empty },
                    RedirectStandardOutput = true,
                    UseShellExecute = false,
                    CreateNoWindow = true
                });
                string output = listProcess.StandardOutput.ReadToEnd();
                listProcess.WaitForExit();

                // Any output line with a comma that does not start with "Keystore" is taken as an
                // entry and its first field becomes the alias, so with several entries the last
                // wins; e.g. "signer, PrivateKeyEntry," gives "signer". With no such line the
                // alias stays empty and the bytes are used as the key file as they are.
                foreach (var line in output.Split('\n'))
                {
                    if (line.Contains(",") && !line.StartsWith("Keystore"))
                    {
                        alias = line.Split(',')[0].Trim();
                    }
                }
                // 4. Витягнути сертифікати з JKS, якщо треба
                if (alias != null && alias != "")
                {
                    byte[][] jksCerts;
                    // Replaces pkFile with the key extracted under that alias and adds the
                    // certificates stored with it.
                    IEUSignCP.GetJKSPrivateKey(pkFile, alias, out pkFile, out jksCerts);
                    for (int i = 0; i < jksCerts.Length; i++)
                    {
                        certs.Add(jksCerts[i]);
                    }
                }


                // Certificates are fetched from the CA's CMP server only when none were found so
                // far and an issuer CN was given; an unknown CN throws, and a CA with an empty
                // cmpAddress adds nothing.
                if (certs.Count == 0 && caIssuerCN != null && caIssuerCN != "")
                {
                    ca = GetCA(caIssuerCN);
                    if (ca == null)
                        throw new Exception("Налаштування ЦСК не знайдені " + caIssuerCN);

                    if (ca.cmpAddress != "")
                    {
                        byte[] keyInfo;
                        IEUSignCP.GetKeyInfoBinary(pkFile, password, out keyInfo);
                        byte[] certificates;
                        string[] serverAddress = new string[] { ca.cmpAddress };
                        string[] serverPort = new string[] { "80" };
                        IEUSignCP.GetCertificatesByKeyInfo(keyInfo, serverAddress, serverPort, out certificates);
                        // Walks the returned certificates by index until the library reports
                        // EU_WARNING_END_OF_ENUM, which ends the loop; any other error is
                        // rethrown, and only end-user certificates are kept.
                        int certificateIndex = 0;
                        while (true)
                        {
                            try
                            {
                                IEUSignCP.GetCertificateFromSignedData(certificateIndex, certificates,
                                out pkCertInfo, out byte[] cert);
                                if (pkCertInfo.subjectType == EU_SUBJECT_TYPE.END_USER)
                                    certs.Add(cert);
                            }
                            catch (IEUSignCP.EUSignCPException e)
                            {
                                if (e.errorCode != EU_WARNING_END_OF_ENUM)
                                    throw e;
                                else
                                    break;
                            }
                            certificateIndex++;
                        }
                    }
                }

                // Every collected certificate is saved to the library store before the key is
                // read.
                for (int i = 0; i < certs.Count; i++)
                {
                    IEUSignCP.SaveCertificate(certs[i]);
                }

                // 5. Прочитати ос. ключ (попередній звільнити)
                if (pkContext != IntPtr.Zero)
                {
                    // Frees the key from a previous call so only one key handle is held at a time.
                    IEUSignCP.CtxFreePrivateKey(pkContext);
                    pkContext = IntPtr.Zero;
                }
                // Reads the key into a new pkContext; ownerInfo is not used afterwards.
                IEUSignCP.CtxReadPrivateKeyBinary(context, pkFile, password,
                        out ownerInfo, out pkContext);
                // Получить сертификат ключа для подписи
                try
                {
                    // Requires a certificate with digital-signature usage; the library error is
                    // replaced by a message saying the key does not support signing.
                    IEUSignCP.CtxGetOwnCertificate(pkContext,
                            1, EU_KEY_USAGE_DIGITAL_SIGNATURE,
                            out pkCertInfo, out pkSignCert);
                }
                catch (Exception)
                {
                    throw new Exception("Ос. ключ не підтримує підпис за ДСТУ 4145");
                }
                // Получить сертификат ключа для зашифрования  данных
                try
                {
                    // A key-agreement certificate is required as well; a key without one fails to
                    // load.
                    IEUSignCP.CtxGetOwnCertificate(pkContext,
                            1, EU_KEY_USAGE_KEY_AGREEMENT,
                            out pkCertInfo, out pkEnvelopCert);
                }
                catch (Exception)
                {
                    throw new Exception("Ос. ключ не підтримує напралене шифрування даних за ДСТУ 4145");
                }
            }
            catch (Exception e)
            {
                // On any failure the partly loaded key handle is freed and zeroed so SignData will
                // not use it, then the error propagates.
                if (pkContext != IntPtr.Zero)
                {
                    IEUSignCP.CtxFreePrivateKey(pkContext);
                    pkContext = IntPtr.Zero;
                }
                throw e;
            }
            finally
            {
                File.Delete(jksPath);
            }
        }
        /// <summary>
        /// Certificates of the loaded key for signing and for key agreement, set by ReadPrivateKey.
        /// </summary>
        byte[] pkSignCert = null;
        byte[] pkEnvelopCert = null;

        /// <summary>
        /// Signs data with the loaded key; with detached true the signature does not embed the
        /// data. A nonzero result code becomes a SignatureException.
        /// </summary>
        private byte[] SignData(byte[] data, bool detached)
        {
            if (pkContext == IntPtr.Zero)
                throw new SignatureException("Private key is not loaded.");
            byte[] signedData;
            int result = IEUSignCP.CtxSignData(pkContext,
                1, data,
                        detached, true, out signedData);
            // Проверить наличие ошибок
            if (result != EU_ERROR_NONE)
                throw new SignatureException($"CtxSignData failed (code {result}).");
            return signedData;
        }
        // Определить тип подписи (signType; true - отсоединенная)
        private EU_CADES_TYPE GetSignDataCAdESType(byte[] signedData)
        {
            bool dataIsAvail;
            // Content embedded in the signature means ENVELOPED, otherwise DETACHED; the check
            // uses the shared context.
            int result = IEUSignCP.CtxIsDataInSignedDataAvailable(context,
                    signedData, out dataIsAvail);
            // Проверить наличие ошибок
            if (result != EU_ERROR_NONE)
                throw new SignatureException($"CtxIsDataInSignedDataAvailable error: {result}");

            // Проверить тип подписи
            if (dataIsAvail)
            {
                return EU_CADES_TYPE.ENVELOPED;
            }
            else
            {
                return EU_CADES_TYPE.DETACHED;
            }
        }
        /// <summary>
        /// Appends one EUSignInfo per signature in signedData: each is verified against data, then
        /// its level, time information and signer details with certificate are read; a failing step
        /// throws naming the signature index, and a count of zero adds nothing.
        /// </summary>
        private void VerifyData(EU_CADES_TYPE signType, byte[] signedData, byte[] data, List<EUSignInfo> signInfos)
        {
            int signsCount;
            int result = IEUSignCP.CtxGetSignsCount(context, signedData, out signsCount);
            if (result != EU_ERROR_NONE)
                throw new SignatureException($"CtxGetSignsCount error: {result}");

            for (int i = 0; i < signsCount; i++)
            {
                EUSignInfo signInfo = new EUSignInfo();
                signInfo.signType = signType;
                // Starts as an empty array because GetSignerInfo fills the certificate through a
                // ref parameter.
                signInfo.signerCert = new byte[0];

                // Проверить подпись
                EU_SIGN_INFO signCommonInfo;
                result = IEUSignCP.VerifyDataSpecific(data, i, signedData, out signCommonInfo);
                if (result != EU_ERROR_NONE)
                    throw new SignatureException($"VerifyDataSpecific error #{i}: {result}");

                // Получить тип подписи
                result = IEUSignCP.GetSignType(i, signedData,
                            out signInfo.signLevel);
                // Проверить наличие ошибок
                if (result != EU_ERROR_NONE)
                    throw new SignatureException($"GetSignType error #{i}: {result}");

                // Получить информацию о времени подписи
                result = IEUSignCP.GetSignTimeInfo(i, signedData,
                            out signInfo.timeInfo);
                // Проверить наличие ошибок
                if (result != EU_ERROR_NONE)
                    throw new SignatureException($"GetSignTimeInfo error #{i}: {result}");

                // Получить информацию о подписывателе
                result = IEUSignCP.GetSignerInfo(i, signedData,
                                out signInfo.signerInfo, ref signInfo.signerCert);
                // Проверить наличие ошибок
                if (result != EU_ERROR_NONE)
                    throw new SignatureException($"GetSignerInfo error #{i}: {result}");
                signInfos.Add(signInfo);
            }
        }
        /// <summary>
        /// Detects the signature type, verifies the outer signatures, and for enveloped data keeps
        /// unwrapping nested enveloped content and verifying again. SignPdf passes a detached
        /// signature with the original PDF, so there the loop never runs and the signatures are
        /// read in one pass.
        /// </summary>
        private List<EUSignInfo> VerifyData(byte[] signedData, byte[] originalData = null)
        {
            List<EUSignInfo> signInfos = new List<EUSignInfo>();
            byte[]? data = originalData;
            try
            {
                var signType = GetSignDataCAdESType(signedData);
                VerifyData(signType, signedData, data, signInfos);
                while (signType == EU_CADES_TYPE.ENVELOPED && IEUSignCP.IsSignedData(data) &&
                        GetSignDataCAdESType(data) == EU_CADES_TYPE.ENVELOPED)
                {
                    // Получить подержимое
                    byte[]? content = null;
                    int result = IEUSignCP.CtxGetDataFromSignedData(context, data, out content);
                    if (result != EU_ERROR_NONE)
                        throw new SignatureException($"CtxGetDataFromSignedData error: {result}");
                    data = content;
                    VerifyData(EU_CADES_TYPE.ENVELOPED, signedData, data, signInfos);
                }
                return signInfos;
            }
            catch (SignatureException)
            {
                throw;
            }
        }
        // Вспомагательная функция: перевод даты и времени из формата SYSTEMTIME в строку.
        private string DateToString(SYSTEMTIME time)
        {
            // Drops milliseconds and formats day first with a 24-hour clock; out-of-range fields
            // make the DateTime constructor throw.
            DateTime date = new DateTime(time.wYear, time.wMonth, time.wDay,
                                            time.wHour, time.wMinute, time.wSecond);
            return date.ToString("dd.MM.yyyy HH:mm:ss");
        }
        /// <summary>
        /// Loads the key and signs the whole PDF as a detached CAdES signature only to verify it
        /// and read signer and time data for the visible stamp on the last page. The PDF signature
        /// itself is made when the document is saved, through the ComputeHash handler, which signs
        /// again with the same loaded key.
        /// </summary>
        private byte[] SignPdf(byte[] pdfBytes, byte[] jksBytes, string jksPassword, string caIssuerCN)
        {
            LoadKey(jksBytes, jksPassword, caIssuerCN);

            // Створюємо CAdES-підпис
            byte[] cadesSignature = SignData(pdfBytes, true); // true = detached CAdES

            var signInfos = VerifyData(cadesSignature, pdfBytes);
            // Завантажуємо PDF
            using var loadedDoc = new PdfLoadedDocument(new MemoryStream(pdfBytes));
            // The new field and stamp go on the last page, and existing signatures are counted
            // only on that page.
            PdfLoadedPage page = (PdfLoadedPage)loadedDoc.Pages[loadedDoc.Pages.Count - 1];

            // The count names the new field and sets the stamp position: with two signature fields
            // already on the page, the field is SignatureField3.
            int signedCount = CountSignaturesOnPage(loadedDoc, page);
            // Створюємо цифровий підпис
            PdfSignature signature = new PdfSignature(loadedDoc, page, null, $"SignatureField{signedCount + 1}")
            {
                Bounds = new RectangleF(new PointF(20, 20), new SizeF(100, 100)),
                Settings = { CryptographicStandard = CryptographicStandard.CADES, DigestAlgorithm = DigestAlgorithm.SHA256 },
                Reason = "Підписано через EUSignCP",
                ContactInfo = "contact@signing.example"
            };
            // Called by the PDF library while saving, with the bytes the PDF signature covers; the
            // detached CAdES result becomes the embedded signature.
            signature.ComputeHash += (sender, args) =>
            {
                args.SignedData = SignData(args.Data, true); // Підписуємо діапазон байтів збереженого документа
            };



            var graphics = page.Graphics;
            // The font comes from times.ttf in the OS fonts folder, so signing fails where that
            // file is absent.
            PdfFont font = new PdfTrueTypeFont(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Fonts), "times.ttf"), 10);
            PdfBrush brush = new PdfSolidBrush(Color.Black);
            // Text is drawn at page height minus y, so y is a distance up from the bottom edge and
            // growing it moves the text upward.
            float y = 20;
            float x = 20;

            // Create an instance of the PdfQRBarcode
            PdfQRBarcode barcode = new PdfQRBarcode();

            // Обчислюємо розмір штрих коду для PDF і його позицію.
            barcode.XDimension = 3f;
            // Установлюємо рівень корекції помилок
            barcode.ErrorCorrectionLevel = PdfErrorCorrectionLevel.Medium;
            // Устанавлиємо "спокійну" зону навколо штр. коду. її геометричні параметри.
            PdfBarcodeQuietZones quietZones = new PdfBarcodeQuietZones();
            // The QR code is fixed at 50 by 50 with a quiet zone of 4 on every side and medium
            // error correction.
            quietZones.All = 4;
            barcode.QuietZone = quietZones;
            barcode.Size = new SizeF(50f, 50f);

            foreach (var signInfo in signInfos)
            {
                // Малюємо підпис на сторінці PDF
                if (signedCount > 0)
                {
                    // Odd counts put the stamp in the right column at x 300, even counts at x 20;
                    // counts 2-3 lift it by 50 and 4-5 by 100, higher counts get no lift. E.g.
                    // signedCount 3 gives x 300 and y 70. signedCount does not change inside the
                    // loop, so each further signer's block gets this lift again on top of the 50
                    // the previous block used.
                    int column = signedCount % 2;
                    x = 300 * column;
                    if (column == 0)
                        x = 20;
                    if (signedCount >= 2 && signedCount <= 3)
                        y += 50;
                    else if (signedCount >= 4 && signedCount <= 5)
                        y += 100;
                }
                // The first line reads "Time stamp(data)" when the time comes from a time stamp,
                // otherwise "Sign time"; a signature time stamp gets its own line at the same
                // position, and a fallback line is drawn when neither is available.
                if (signInfo.timeInfo.timeAvail)
                    graphics.DrawString((signInfo.timeInfo.timeStamp ? "Time stamp(data):" : "Sign time:") + " " + DateToString(signInfo.timeInfo.time),
                        font, brush, new PointF(x, page.Size.Height - y));
                if (signInfo.timeInfo.signTimeStampAvail)
                    graphics.DrawString("Time stamp(signature): " + DateToString(signInfo.timeInfo.signTimeStamp),
                        font, brush, new PointF(x, page.Size.Height - y));
                if (!signInfo.timeInfo.timeAvail && !signInfo.timeInfo.signTimeStampAvail)
                    graphics.DrawString("Sign time: not available",
                        font, brush, new PointF(x, page.Size.Height - y));
                // Each block moves y by 50 in total: 15 to the issuer line, 15 to the subject line
                // and 20 after it.
                y += 15;
                graphics.DrawString("Issuer: " + signInfo.signerInfo.issuerCN, font, brush,
                    new PointF(x, page.Size.Height - y));
                y += 15;
                graphics.DrawString("Subject: " + signInfo.signerInfo.subjCN, font, brush,
                    new PointF(x, page.Size.Height - y));
                y += 20;

                // Issuer and subject names are transliterated to Latin with the DSTU_9112_B table
                // before going into the QR text, which also carries the certificate end time.
                paiv.uklatn.UkrainianLatin ukrainianLatin = new paiv.uklatn.UkrainianLatin();
                string issuerCN = ukrainianLatin.Encode(signInfo.signerInfo.issuerCN, paiv.uklatn.UkrainianLatin.Table.DSTU_9112_B);
                string subjCN = ukrainianLatin.Encode(signInfo.signerInfo.subjCN, paiv.uklatn.UkrainianLatin.Table.DSTU_9112_B);
                barcode.Text = $"Issuer:{issuerCN}; Subject:{subjCN}; Expired:{DateToString(signInfo.signerInfo.certEndTime)}";
                // Placed at the subject line's vertical position, 210 points right of the text
                // column.
                barcode.Draw(page, new PointF(x + 210, page.Size.Height - y + 20));
            }

            // Зберігаємо PDF у потік
            using var output = new MemoryStream();
            // Saving runs the ComputeHash handler, so the key loaded at the start must still be in
            // pkContext here.
            loadedDoc.Save(output);

            return output.ToArray();
        }
        /// <summary>
        /// Counts signature fields on the given page; a document without a form has none.
        /// </summary>
        private int CountSignaturesOnPage(PdfLoadedDocument doc, PdfLoadedPage page)
        {
            if (doc?.Form == null)
                return 0;

            return doc.Form.Fields
                .OfType<PdfLoadedSignatureField>()
                .Count(f => f.Page == page);
        }
    }
}
