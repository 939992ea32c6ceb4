/*
 * Each test saves a one-page PDF and seeds a fresh database with two work items in one signable
 * queue, each holding a copy of that PDF, before building the container. Requests carry a newly
 * made self-signed PKCS#12 key as an int array. Stored reads the documents and their reference
 * state back in work item order. The main test pulls the CMS and byte range out of the signed
 * file's text and verifies the signature against those bytes. The other tests cover work items
 * without documents, validation, a wrong password, and keytool's command line.
 */
using System.Formats.Asn1;
using System.Security.Cryptography;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;
using DORBENO.Core.Models.Request;
using DORBENO.Core.Services;
using FluentValidation;
using Microsoft.Data.SqlClient;
using Microsoft.Extensions.DependencyInjection;

namespace DORBENO.Tests.Signature;

/// <summary>Signing a work item's PDF documents through the EUSignCP stand-in, with a PKCS#12 key made here.</summary>
public sealed class SignatureTests : IDisposable
{
    private readonly TestDatabase _db = new();
    private readonly ServiceProvider _services;
    private readonly byte[] _pdf;

    public SignatureTests()
    {
        // These saved bytes become both work items' documents, and they are the unchanged baseline
        // the wrong-password test compares against.
        using (var pdf = new PdfSharp.Pdf.PdfDocument())
        using (var stream = new MemoryStream())
        {
            pdf.AddPage();
            pdf.Save(stream);
            _pdf = stream.ToArray();
        }
        using var connection = new SqlConnection(_db.ConnectionString);
        connection.Open();
        // No ids are given, yet later rows refer to earlier ones by the literal 1 (and 2 for the
        // second work item). The batch therefore relies on each table numbering a fresh database's
        // rows from 1 in insert order.
        var seed = new SqlCommand("""
            INSERT INTO ATUser (UserName, ObjectId) VALUES (N'signer', NEWID());
            INSERT INTO ATTemplateType (Name) VALUES (N'Default');
            INSERT INTO ATDocumenctReviewStatus (Name) VALUES (N'New');
            INSERT INTO ATDocumentCabinet (CabinetName) VALUES (N'Documents');
            INSERT INTO ATProcessDefinition (ProcessName, ProcessVersion, Status, ProcessType, ObjectId) VALUES (N'Contracts', 1, 1, 0, NEWID());
            INSERT INTO ATWorkItem (WorkItemName, Priority, ProcessID) VALUES (N'Contract 1', 0, 1), (N'Contract 2', 0, 1);
            INSERT INTO ATEventType (Description) VALUES (N'Queue');
            INSERT INTO ATEventDefinition (ProcessID, EventName, EventTypeID, ProcessAtServer) VALUES (1, N'Sign', 1, 0);
            INSERT INTO ATQueue (Queue, EventId, ProcessId, SortType, Type, ObjectId, Signable) VALUES (N'Sign', 1, 1, 0, 0, NEWID(), 1);
            INSERT INTO ATButton (ButtonName, ButtonIndex, QueueId, ObjectId, EventId) VALUES (N'Approve', 0, 1, NEWID(), 1);
            INSERT INTO ATWorkItemReference (WorkItemId, QueueId, EventID, Expired, Status) VALUES (1, 1, 1, 0, 0), (2, 1, 1, 0, 0);
            INSERT INTO ATDocument (DocumentName, CabinetId, WorkItemId, DocumentSize, Document) VALUES (N'contract.pdf', 1, 1, @size, @pdf), (N'contract 2.pdf', 1, 2, @size, @pdf);
            """, connection);
        // Both the size and the PDF bytes are passed as command parameters, not written into the
        // SQL text.
        seed.Parameters.AddWithValue("@size", _pdf.Length);
        seed.Parameters.AddWithValue("@pdf", _pdf);
        seed.ExecuteNonQuery();
        _services = ServiceHost.Build(_db);
    }

    /// <summary>
    /// Makes a 2048-bit RSA key and a self-signed certificate that became valid a day ago and lasts
    /// a year. It exports them as PKCS#12 under the given password and widens each byte to int,
    /// matching the request's FileBytes.
    /// </summary>
    private static int[] Key(string password)
    {
        using var rsa = RSA.Create(2048);
        var request = new CertificateRequest("CN=Test Signer", rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        using var certificate = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(1));
        return certificate.Export(X509ContentType.Pkcs12, password).Select(b => (int)b).ToArray();
    }

    /// <summary>
    /// The key is always exported with "key-pass", and only the password sent in the request
    /// varies. Request("wrong-pass") therefore pairs a good key with a wrong password.
    /// </summary>
    private static SignWorkitemListRequest Request(string password) =>
        new() { WorkItemIds = new[] { 1, 2 }, FileBytes = Key("key-pass"), Password = password, issuer = "DORBENO Test CA" };

    /// <summary>
    /// Returns one tuple per document joined to its work item's reference, ordered by work item id.
    /// The three reference columns are typed as object so that DBNull can be asserted as it is.
    /// </summary>
    private List<(byte[] Document, string SignedBy, string LastAction, object SourceQueueId, object QueueId, object ServerRequest)> Stored()
    {
        using var connection = new SqlConnection(_db.ConnectionString);
        connection.Open();
        using var reader = new SqlCommand("SELECT d.Document, d.SignedBy, r.LastAction, r.SourceQueueId, r.QueueId, r.ServerRequest FROM ATDocument d JOIN ATWorkItemReference r ON r.WorkItemId = d.WorkItemId ORDER BY d.WorkItemId", connection).ExecuteReader();
        var rows = new List<(byte[], string, string, object, object, object)>();
        while (reader.Read())
            rows.Add(((byte[])reader[0], reader[1] as string, reader[2] as string, reader[3], reader[4], reader[5]));
        return rows;
    }

    [Fact]
    public async Task SignsTheWorkItemsDocumentWithAVerifyingSignature()
    {
        using var scope = _services.CreateScope();
        var result = await scope.ServiceProvider.GetRequiredService<ISignatureService>().SignWorkItemList(Request("key-pass"), "signer");

        // two work items of one queue, signed and forwarded from it by the queue's first button
        Assert.Equal(new[] { 1, 2 }, result.Data.SignedWorkItems);
        var stored = Stored();
        Assert.All(stored, row =>
        {
            Assert.Equal("signer", row.SignedBy);
            Assert.Equal("signer:Approve", row.LastAction);
            Assert.Equal(1L, Convert.ToInt64(row.SourceQueueId));
            Assert.Equal(DBNull.Value, row.QueueId);
            Assert.Equal(9L, Convert.ToInt64(row.ServerRequest));
        });
        var document = stored[0].Document;
        // the CMS placed in the saved PDF is the detached signature of the saved document's byte range
        var text = Encoding.Latin1.GetString(document);
        // Latin1 maps each byte to one character, so regex positions match byte offsets. Contents
        // holds the CMS in hex, and ByteRange holds two offset and length pairs for the signed
        // bytes. For example, [0 a b c] covers bytes 0 to a and then bytes b to b+c.
        var contents = Regex.Match(text, @"/Type\s*/Sig.*?/Contents\s*<([0-9A-Fa-f]+)>", RegexOptions.Singleline).Groups[1].Value;
        var range = Regex.Match(text, @"/ByteRange\s*\[\s*(\d+)\s+(\d+)\s+(\d+)\s+(\d+)").Groups.Cast<Group>().Skip(1).Select(g => int.Parse(g.Value)).ToArray();
        // The signature is detached, so the checked content is the two ranges joined together.
        var cms = new SignedCms(new ContentInfo(document[range[0]..(range[0] + range[1])].Concat(document[range[2]..(range[2] + range[3])]).ToArray()), true);
        var padded = Convert.FromHexString(contents);
        // The reserved hex is zero-padded. ReadEncodedValue gives the length of the first BER
        // value, so Decode receives only the CMS.
        AsnDecoder.ReadEncodedValue(padded, AsnEncodingRules.BER, out _, out _, out var length);
        cms.Decode(padded[..length]);
        // Passing true checks the signature alone, not the certificate chain, because the
        // certificate is self-signed.
        cms.CheckSignature(true);
        // The SimpleName is the CN that Key wrote into the certificate.
        Assert.Equal("Test Signer", cms.SignerInfos[0].Certificate.GetNameInfo(X509NameType.SimpleName, false));
    }

    [Fact]
    public async Task WorkItemsWithoutDocumentsAreSkippedAndNotForwarded()
    {
        using (var connection = new SqlConnection(_db.ConnectionString))
        {
            connection.Open();
            // With every document deleted, both work items have nothing to sign.
            new SqlCommand("DELETE FROM ATDocument", connection).ExecuteNonQuery();
        }
        using var scope = _services.CreateScope();
        var result = await scope.ServiceProvider.GetRequiredService<ISignatureService>().SignWorkItemList(Request("key-pass"), "signer");

        Assert.Empty(result.Data.SignedWorkItems);
        Assert.Equal(new[] { 1, 2 }, result.Data.SkippedWorkItems);
        using var check = new SqlConnection(_db.ConnectionString);
        check.Open();
        // Both references are still in queue 1 with no LastAction, which means neither was
        // forwarded.
        Assert.Equal(2L, Convert.ToInt64(new SqlCommand("SELECT COUNT(*) FROM ATWorkItemReference WHERE QueueId = 1 AND LastAction IS NULL", check).ExecuteScalar()));
    }

    [Fact]
    public async Task KeyPasswordIsNotOnKeytoolsCommandLine()
    {
        // a keytool ahead of the real one on PATH notes its command line and runs the real one
        var folder = Directory.CreateTempSubdirectory().FullName;
        var path = Environment.GetEnvironmentVariable("PATH");
        // Finds the first PATH directory holding a file named keytool. First throws if no
        // directory has one.
        var keytool = path.Split(Path.PathSeparator).Select(dir => Path.Combine(dir, "keytool")).First(File.Exists);
        var wrapper = Path.Combine(folder, "keytool");
        // The script appends each argument on its own line to argv and then execs the real keytool
        // with the same arguments, so signing proceeds as usual.
        File.WriteAllText(wrapper, $"#!/bin/sh\nprintf '%s\\n' \"$@\" >> '{folder}/argv'\nexec '{keytool}' \"$@\"\n");
        File.SetUnixFileMode(wrapper, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
        // Putting the folder first makes the wrapper win the lookup. PATH is process-wide, so the
        // finally block puts the old value back.
        Environment.SetEnvironmentVariable("PATH", folder + Path.PathSeparator + path);
        try
        {
            using var scope = _services.CreateScope();
            await scope.ServiceProvider.GetRequiredService<ISignatureService>().SignWorkItemList(Request("key-pass"), "signer");
        }
        finally
        {
            Environment.SetEnvironmentVariable("PATH", path);
        }

        var argv = File.ReadAllLines(Path.Combine(folder, "argv"));
        Directory.Delete(folder, true);
        // The "-list" line shows that keytool ran. The check compares whole argument lines, so it
        // finds the password only when it is passed as an argument of its own.
        Assert.Contains("-list", argv);
        Assert.DoesNotContain("key-pass", argv);
    }

    [Theory]
    [InlineData(new int[0], "key-pass", "DORBENO Test CA")]
    [InlineData(new[] { 0 }, "key-pass", "DORBENO Test CA")]
    [InlineData(new[] { 1 }, "", "DORBENO Test CA")]
    [InlineData(new[] { 1 }, "key-pass", "")]
    public async Task ValidatorRefusesTheRequest(int[] workItemIds, string password, string issuer)
    {
        using var scope = _services.CreateScope();
        // Each row breaks one rule: no ids, an id of zero, no password, or no issuer. FileBytes is
        // a single int, so the request is expected to be refused before any key is read.
        var request = new SignWorkitemListRequest { WorkItemIds = workItemIds, FileBytes = new[] { 1 }, Password = password, issuer = issuer };

        await Assert.ThrowsAsync<ValidationException>(() => scope.ServiceProvider.GetRequiredService<ISignatureService>().SignWorkItemList(request, "signer"));
    }

    [Fact]
    public async Task WrongKeyPasswordIsRefusedAndNothingIsSigned()
    {
        using var scope = _services.CreateScope();

        // The exception type comes from the EUSignCP namespace. Afterwards, every stored document
        // must still equal the original PDF bytes.
        await Assert.ThrowsAsync<EUSignCP.IEUSignCP.EUSignCPException>(() =>
            scope.ServiceProvider.GetRequiredService<ISignatureService>().SignWorkItemList(Request("wrong-pass"), "signer"));
        Assert.All(Stored(), row => Assert.Equal(_pdf, row.Document));
    }

    public void Dispose()
    {
        _services.Dispose();
        _db.Dispose();
    }
}
