/*
 * Stand-in for kernel32 and the USB SSD behind it, for running priderio off Windows.
 * It is not the real kernel32 nor the real drive: it keeps to ../../../shared/wov-drive.md.
 *
 * The folder named by WOV_DRIVE_DIR holds one file per attached drive, named by its lower-case
 * letter: 36 bytes of INQUIRY data, then the 256-byte record block. Only the four calls that
 * atapiControl makes are here: CreateFile, CloseHandle, DeviceIoControl and FormatMessage.
 *
 * Built by tests/priderio.Tests as libkernel32.dll.so and libKernel32.dll.so.
 */
#include <ctype.h>
#include <errno.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define IOCTL_SCSI_PASS_THROUGH_DIRECT 0x4D014
#define INQUIRY_LEN 36
#define RECORD_LEN 256
#define DRIVE_FILE_LEN (INQUIRY_LEN + RECORD_LEN)
#define STATUS_GOOD 0x00
#define STATUS_CHECK_CONDITION 0x02

/* atapiControl's SCSI_PASS_THROUGH_DIRECT, Pack 4. */
#pragma pack(push, 4)
typedef struct {
  uint16_t Length;
  uint8_t ScsiStatus;
  uint8_t PathId;
  uint8_t TargetId;
  uint8_t Lun;
  uint8_t CdbLength;
  uint8_t SenseInfoLength;
  uint8_t DataIn;
  int32_t DataTransferLength;
  int32_t TimeOutValue;
  void *DataBuffer;
  uint32_t SenseInfoOffset;
  uint8_t Cdb[16];
} SCSI_PASS_THROUGH_DIRECT;
#pragma pack(pop)

/* The handle is the drive's lower-case letter. */
static void drive_path(intptr_t handle, char *path, size_t size)
{
  const char *dir = getenv("WOV_DRIVE_DIR");
  snprintf(path, size, "%s/%c", dir ? dir : ".", (char)handle);
}

intptr_t CreateFile(const char *name, uint32_t access, uint32_t share, int security,
                    uint32_t disposition, uint32_t flags, intptr_t template_file)
{
  char path[4096];
  FILE *file;
  size_t len = strlen(name);

  (void)access; (void)share; (void)security; (void)disposition; (void)flags; (void)template_file;
  /* Only drive letters, \\.\X: */
  if (len != 6 || strncmp(name, "\\\\.\\", 4) != 0 || name[5] != ':' || !isalpha((unsigned char)name[4]))
    return -1;
  drive_path(tolower((unsigned char)name[4]), path, sizeof path);
  file = fopen(path, "rb");
  if (file == NULL)
    return -1;
  fclose(file);
  return tolower((unsigned char)name[4]);
}

void CloseHandle(intptr_t handle)
{
  (void)handle;
}

static void check_condition(SCSI_PASS_THROUGH_DIRECT *sptd)
{
  uint8_t sense[18] = {0};
  uint8_t *dest = (uint8_t *)sptd + sptd->SenseInfoOffset;
  size_t len = sptd->SenseInfoLength < sizeof sense ? sptd->SenseInfoLength : sizeof sense;

  sense[0] = 0x70;  /* fixed format, current */
  sense[2] = 0x05;  /* ILLEGAL REQUEST */
  sense[7] = 10;    /* additional sense length */
  sense[12] = 0x20; /* INVALID COMMAND OPERATION CODE */
  sense[13] = 0x00;
  memcpy(dest, sense, len);
  sptd->ScsiStatus = STATUS_CHECK_CONDITION;
  sptd->DataTransferLength = 0;
}

/* READ BUFFER / WRITE BUFFER of the record block: data mode, buffer 0, 256 bytes. */
static int is_record_buffer(const uint8_t *cdb)
{
  return cdb[1] == 0x02 && cdb[2] == 0 && cdb[6] == 0x00 && cdb[7] == 0x01 && cdb[8] == 0x00;
}

static int transfer_length(const SCSI_PASS_THROUGH_DIRECT *sptd, int wanted)
{
  return sptd->DataTransferLength < wanted ? sptd->DataTransferLength : wanted;
}

int DeviceIoControl(intptr_t handle, uint32_t code, void *in_buffer, uint32_t in_size,
                    void *out_buffer, uint32_t out_size, uint32_t *returned, void *overlapped)
{
  char path[4096];
  uint8_t drive[DRIVE_FILE_LEN];
  SCSI_PASS_THROUGH_DIRECT *sptd = in_buffer;
  FILE *file;
  int len;

  (void)in_size; (void)out_buffer; (void)overlapped;
  if (code != IOCTL_SCSI_PASS_THROUGH_DIRECT) {
    errno = EINVAL;
    return 0;
  }
  drive_path(handle, path, sizeof path);
  file = fopen(path, "r+b");
  if (file == NULL) {
    errno = ENOENT;
    return 0;
  }
  memset(drive, 0, sizeof drive);
  if (fread(drive, 1, sizeof drive, file) == 0 && ferror(file)) {
    fclose(file);
    errno = EIO;
    return 0;
  }

  sptd->ScsiStatus = STATUS_GOOD;
  switch (sptd->Cdb[0]) {
  case 0x00: /* TEST UNIT READY */
    sptd->DataTransferLength = 0;
    break;
  case 0x12: /* INQUIRY */
    len = transfer_length(sptd, sptd->Cdb[4] < INQUIRY_LEN ? sptd->Cdb[4] : INQUIRY_LEN);
    memcpy(sptd->DataBuffer, drive, len);
    sptd->DataTransferLength = len;
    break;
  case 0x3C: /* READ BUFFER */
  case 0x3B: /* WRITE BUFFER */
    if (!is_record_buffer(sptd->Cdb)) {
      check_condition(sptd);
      break;
    }
    len = transfer_length(sptd, RECORD_LEN);
    if (sptd->Cdb[0] == 0x3C) {
      memcpy(sptd->DataBuffer, drive + INQUIRY_LEN, len);
    } else {
      memcpy(drive + INQUIRY_LEN, sptd->DataBuffer, len);
      if (fseek(file, INQUIRY_LEN, SEEK_SET) != 0 || fwrite(drive + INQUIRY_LEN, 1, RECORD_LEN, file) != RECORD_LEN) {
        fclose(file);
        errno = EIO;
        return 0;
      }
    }
    sptd->DataTransferLength = len;
    break;
  default:
    check_condition(sptd);
    break;
  }
  fclose(file);
  if (returned != NULL)
    *returned = out_size;
  return 1;
}

uint32_t FormatMessage(uint32_t flags, void *source, uint32_t code, uint32_t language,
                       char *buffer, int size, void *arguments)
{
  (void)flags; (void)source; (void)language; (void)arguments;
  if (buffer == NULL || size <= 0)
    return 0;
  snprintf(buffer, size, "%s", strerror((int)code));
  return (uint32_t)strlen(buffer);
}
