/* The agent page loads this file; nothing of it is called. */
