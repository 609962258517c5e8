// Stand-in for the OCR server. POST /upload keeps the multipart part "sampleFile" under a new key and
// answers the key as plain text; GET /do_ocr?src=KEY runs Debian's tesseract on that image and
// answers {"response": text}; an unknown key answers 404.
using System.Collections.Concurrent;
using System.Diagnostics;

var images = new ConcurrentDictionary<string, byte[]>();
var app = WebApplication.Create(args);

app.MapPost("/upload", async (HttpRequest request) =>
{
    var form = await request.ReadFormAsync();
    using var image = new MemoryStream();
    await form.Files["sampleFile"]!.CopyToAsync(image);
    string key = Guid.NewGuid().ToString("N");
    images[key] = image.ToArray();
    return Results.Text(key);
});

app.MapGet("/do_ocr", async (string src) =>
{
    if (!images.TryGetValue(src, out var image))
        return Results.NotFound();
    string path = Path.GetTempFileName();
    try
    {
        await File.WriteAllBytesAsync(path, image);
        var tesseract = Process.Start(new ProcessStartInfo("tesseract", [path, "stdout", "-l", "ben+eng"]) { RedirectStandardOutput = true, RedirectStandardError = true })!;
        var text = tesseract.StandardOutput.ReadToEndAsync();
        await tesseract.StandardError.ReadToEndAsync();
        await tesseract.WaitForExitAsync();
        return tesseract.ExitCode == 0 ? Results.Json(new { response = await text }) : Results.Problem("tesseract failed");
    }
    finally
    {
        File.Delete(path);
    }
});

app.Run();
