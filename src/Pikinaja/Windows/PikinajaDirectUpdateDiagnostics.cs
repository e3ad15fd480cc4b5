/*
 * Reads the stream on a background task and keeps at most the first 64 KiB, counting the rest as
 * discarded. It checks that the bytes are strict UTF-8 and splits them into lines to find the
 * install and cleanup marker lines and one optional PIKINAJA_PREP= value. All state is guarded by
 * one lock, so the properties, Summary and WriteTo give consistent snapshots while reading
 * continues. PreparationResult may only be called after Completion has finished.
 */
using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;
namespace Pikinaja.Windows{public sealed class PikinajaDirectUpdateDiagnostics{const int RetainedCapacity=65536;const int PreparationCapacity=2048;private readonly Stream input;private readonly byte[] retained=new byte[RetainedCapacity],block=new byte[4096],frame=new byte[1024],prep;private readonly char[] decoded=new char[4098];private readonly Decoder decoder=new UTF8Encoding(false,true).GetDecoder();private readonly object gate=new object();private int retainedCount,frameLength,prepLength,prepCount;private bool lineTooLong,prepLine,invalid;private long consumed,discarded;private int blockPeak,decoderPeak,framePeak;private bool installRequested,cleanupBound;public readonly Task Completion;public PikinajaDirectUpdateDiagnostics(Stream source,bool preparation){input=source;if(preparation)prep=new byte[PreparationCapacity];Completion=Task.Run(Read);}
/// <summary>
/// Error also becomes true as soon as the stream exceeds the retained capacity, even when every
/// byte was valid.
/// </summary>
public bool Error{get{lock(gate)return invalid||consumed>RetainedCapacity;}}public bool InstallRequested{get{lock(gate)return installRequested;}}public bool CleanupBound{get{lock(gate)return cleanupBound;}}public long Consumed{get{lock(gate)return consumed;}}public long Discarded{get{lock(gate)return discarded;}}public int Retained{get{lock(gate)return retainedCount;}}public int BlockPeak{get{lock(gate)return blockPeak;}}public int DecoderPeak{get{lock(gate)return decoderPeak;}}public int FramePeak{get{lock(gate)return framePeak;}}public int QueuePeak{get{return 0;}}public int ExplicitBufferBytes{get{return 78852+(prep==null?0:prep.Length);}}
/// <summary>
/// Worked example: a 5000-byte read with 63000 bytes retained keeps 2536 and adds 2464 to
/// discarded. The final GetChars call with flush true turns a truncated trailing UTF-8 sequence
/// into invalid. A stream failure also sets invalid.
/// </summary>
private static long Add(long value,long count){return value>long.MaxValue-count?long.MaxValue:value+count;}private void Read(){int read,take,chars,index;try{while((read=input.Read(block,0,block.Length))!=0){lock(gate){consumed=Add(consumed,read);if(read>blockPeak)blockPeak=read;take=Math.Min(read,retained.Length-retainedCount);Buffer.BlockCopy(block,0,retained,retainedCount,take);retainedCount+=take;discarded=Add(discarded,read-take);try{chars=decoder.GetChars(block,0,read,decoded,0,false);if(chars>decoderPeak)decoderPeak=chars;}catch(DecoderFallbackException){invalid=true;decoder.Reset();}for(index=0;index<read;index++)FrameByte(block[index]);}}lock(gate){try{chars=decoder.GetChars(block,0,0,decoded,0,true);if(chars>decoderPeak)decoderPeak=chars;}catch(DecoderFallbackException){invalid=true;}}}catch{lock(gate)invalid=true;}}
/// <summary>
/// Ignores one trailing CR so that CRLF lines match. Each marker character is compared as a single
/// byte, and an overlong line never matches.
/// </summary>
private bool Exact(string text){int length=frameLength;if(length>0&&frame[length-1]==13)length--;if(lineTooLong||length!=text.Length)return false;for(int index=0;index<length;index++)if(frame[index]!=(byte)text[index])return false;return true;}
/// <summary>
/// A prep line starts once the frame holds exactly the 14 bytes "PIKINAJA_PREP=". Its remaining
/// bytes go to prep, up to 2048. At the next LF the line counts only if it fits and is non-empty
/// once one trailing CR is left aside. A second prep line marks the stream invalid.
/// </summary>
private void FrameByte(byte value){if(value==10){if(prepLine){if(lineTooLong||prepLength==0||prepLength==1&&prep[0]==13||prep==null)invalid=true;else prepCount++;}else{if(Exact("PIKINAJA_DU_INSTALL"))installRequested=true;if(Exact("PIKINAJA_CLEANUP_BOUND"))cleanupBound=true;}frameLength=0;lineTooLong=false;prepLine=false;return;}if(prepLine){if(prepLength<prep.Length&&!lineTooLong)prep[prepLength++]=value;else lineTooLong=true;return;}if(frameLength<frame.Length){frame[frameLength++]=value;if(frameLength>framePeak)framePeak=frameLength;}else lineTooLong=true;if(prep!=null&&frameLength==14&&Exact("PIKINAJA_PREP=")){if(prepCount!=0){invalid=true;lineTooLong=true;}prepLine=true;prepLength=0;}}
/// <summary>
/// Succeeds only with no error and exactly one non-empty prep line. The value is decoded as strict
/// UTF-8 after one trailing CR is removed.
/// </summary>
public string PreparationResult(){if(!Completion.IsCompleted)throw new IOException("Preparation reader incomplete");lock(gate){if(Error||prepCount!=1||prepLength==0||prep==null)throw new IOException("Ungueltiges Pruefresultat.");int length=prepLength;if(length>0&&prep[length-1]==13)length--;return new UTF8Encoding(false,true).GetString(prep,0,length);}}
public string Summary(){lock(gate)return "consumed="+consumed+" retained="+retainedCount+" discarded="+discarded+" blockPeak="+blockPeak+" decoderCharsPeak="+decoderPeak+" framePeak="+framePeak+" queuePeak=0 explicitBufferBytes="+ExplicitBufferBytes+" error="+Error;}
/// <summary>
/// Writes only the retained prefix, as a snapshot of what has been read so far.
/// </summary>
public void WriteTo(Stream destination){lock(gate)destination.Write(retained,0,retainedCount);}}}
