/*
 * Tests scanning an update script's output: marker lines, errors, the size summary, the one
 * preparation value and the retained prefix.
 */
using System;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Pikinaja.Windows;
using Xunit;
/// <summary>
/// Bytes encodes text as UTF-8. Scan feeds a MemoryStream to a new instance and blocks on
/// Completion, so every property read afterwards reflects the whole input. Preparation is off
/// unless a test asks for it.
/// </summary>
public class PikinajaDirectUpdateDiagnosticsTests{static byte[] Bytes(string text){return Encoding.UTF8.GetBytes(text);}static PikinajaDirectUpdateDiagnostics Scan(byte[] data,bool preparation=false){var diagnostics=new PikinajaDirectUpdateDiagnostics(new MemoryStream(data),preparation);diagnostics.Completion.Wait();return diagnostics;}
/// <summary>
/// The 19-character marker plus its LF makes 20 consumed bytes, all retained. The summary is
/// compared as one exact string, so any change to its field order or format breaks this test.
/// </summary>
[Fact]public void ScanFindsMarkersAndSummarizes(){var diagnostics=Scan(Bytes("PIKINAJA_DU_INSTALL\n"));Assert.True(diagnostics.InstallRequested);Assert.False(diagnostics.CleanupBound);Assert.Equal("consumed=20 retained=20 discarded=0 blockPeak=20 decoderCharsPeak=20 framePeak=19 queuePeak=0 explicitBufferBytes=78852 error=False",diagnostics.Summary());}
/// <summary>
/// CRLF lines match; text after a marker or a marker inside a line over 1024 bytes does not.
/// </summary>
[Fact]public void MarkersMatchOnlyWholeShortLines(){var diagnostics=Scan(Bytes("log\r\nPIKINAJA_DU_INSTALL\r\nPIKINAJA_CLEANUP_BOUND\r\n"));Assert.True(diagnostics.InstallRequested&&diagnostics.CleanupBound);diagnostics=Scan(Bytes("PIKINAJA_DU_INSTALL now\n"+new string('a',1030)+"PIKINAJA_CLEANUP_BOUND\n"));Assert.False(diagnostics.InstallRequested||diagnostics.CleanupBound||diagnostics.Error);}
/// <summary>
/// Byte 255 is never valid UTF-8, and a trailing 195 starts a two-byte sequence that never ends.
/// For 70000 bytes, only the first 65536 are kept, and the other 70000 - 65536 = 4464 are counted
/// as discarded. A disposed stream fails on read, but awaiting Completion still succeeds; the
/// failure shows only as Error.
/// </summary>
[Fact]public async Task BadInputOverflowAndFailingStreamAreErrors(){Assert.True(Scan(new byte[]{97,255,10}).Error);Assert.True(Scan(new byte[]{97,10,195}).Error);var diagnostics=Scan(Bytes(new string('a',70000)));Assert.True(diagnostics.Error);Assert.Equal(65536,diagnostics.Retained);Assert.Equal(4464,diagnostics.Discarded);var closed=new MemoryStream();closed.Dispose();diagnostics=new PikinajaDirectUpdateDiagnostics(closed,false);await diagnostics.Completion;Assert.True(diagnostics.Error);}
/// <summary>
/// The emoji's four bytes sit at offsets 4093 to 4096, so three fall in the first 4096 bytes and
/// one after. Consumed is 4093 + 4 + 4095 + 1 + 20 = 8213, and the marker after the split still
/// matches.
/// </summary>
[Fact]public void SplitFourByteCharacterIsValid(){var data=Bytes(new string('a',4093)).Concat(new byte[]{0xF0,0x9F,0x98,0x80}).Concat(Bytes(new string('b',4095)+"\nPIKINAJA_DU_INSTALL\n")).ToArray();var diagnostics=Scan(data);Assert.Equal(8213,diagnostics.Consumed);Assert.False(diagnostics.Error);Assert.True(diagnostics.InstallRequested);}
/// <summary>
/// The value keeps its two-byte ä, and the CR before the LF is not part of it.
/// </summary>
[Fact]public void PreparationReadsTheOneValue(){Assert.Equal("wertä",Scan(Bytes("start\nPIKINAJA_PREP=wertä\r\nPIKINAJA_DU_INSTALL\n"),true).PreparationResult());}
/// <summary>
/// Preparation off, no line, two lines, an empty value with LF or CRLF and a value over 2048 bytes.
/// </summary>
[Fact]public void PreparationRejectsAnythingButOneValue(){foreach(var (text,preparation) in new[]{("PIKINAJA_PREP=a\n",false),("a\n",true),("PIKINAJA_PREP=a\nPIKINAJA_PREP=a\n",true),("PIKINAJA_PREP=\n",true),("PIKINAJA_PREP=\r\n",true),("PIKINAJA_PREP="+new string('v',2049)+"\n",true)})Assert.Throws<IOException>(()=>Scan(Bytes(text),preparation).PreparationResult());}
/// <summary>
/// The pipe stays open, so the read cannot finish, and PreparationResult throws until Completion
/// ends. Disposing the server closes the pipe and lets the reader finish.
/// </summary>
[Fact]public async Task PreparationWaitsForCompletion(){using var server=new AnonymousPipeServerStream(PipeDirection.Out);var diagnostics=new PikinajaDirectUpdateDiagnostics(new AnonymousPipeClientStream(PipeDirection.In,server.ClientSafePipeHandle),true);server.Write(Bytes("PIKINAJA_PREP=a\n"));Assert.Equal("Preparation reader incomplete",Assert.Throws<IOException>(()=>diagnostics.PreparationResult()).Message);server.Dispose();await diagnostics.Completion;Assert.Equal("a",diagnostics.PreparationResult());}
/// <summary>
/// The pattern index % 251 includes bytes that are not valid UTF-8, yet WriteTo returns the first
/// 65536 input bytes unchanged.
/// </summary>
[Fact]public void WriteToKeepsTheRetainedPrefix(){var data=Enumerable.Range(0,70000).Select(index=>(byte)(index%251)).ToArray();var output=new MemoryStream();Scan(data).WriteTo(output);Assert.Equal(data.Take(65536).ToArray(),output.ToArray());}}
