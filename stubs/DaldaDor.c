/* Stand-in for DaldaDor.dll, the chip-reader library, together with the reader and the chip: the
   chip's files are files in the reader's folder, SELDELOR_READERS/<reader name>. */

void init(void)
{
}
