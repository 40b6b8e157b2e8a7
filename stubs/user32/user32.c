/* Stand-in for the two user32.dll calls of MainForm.setSystemMenu, which Windows has and Mono
   lacks. Built into libuser32.so beside CardReader.exe. An X11 window has no system menu, so
   the menu handle is a token and the entry is taken as inserted. */
#include <stdint.h>

intptr_t GetSystemMenu(intptr_t hWnd, int bRevert)
{
	return hWnd ? hWnd : 1;
}

int InsertMenu(intptr_t hMenu, int wPosition, int wFlags, int wIDNewItem, const void *lpNewItem)
{
	return 1;
}
